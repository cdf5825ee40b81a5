/*
 * Shows the Category table as a tree of expense categories and lets the user add, rename and
 * delete them. Load adds the root rows, whose Parent is NULL or 0, sorted by name. BuildRecursive
 * then attaches the children by querying on each node's ID, which is kept in Tag. A node whose Tag
 * reads "0" is unsaved: OK inserts it and stores the new row ID in Tag, and for any other node OK
 * updates the name. Every write is followed by Database.RebuildExpenseCategory.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Microsoft.WindowsCE.Forms;

namespace ElleNia
{
    /// <summary>
    /// Категории расходов
    /// </summary>
    public class CategoryTree : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TreeView CTree;
        private System.Windows.Forms.TextBox NodeName;
        private System.Windows.Forms.Button button1;
        private System.ComponentModel.IContainer components = null;

        public CategoryTree()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// AddEmpty must run after the recursion. Its placeholder has Tag "0", so recursing into it
        /// would query Parent=0 and repeat every root stored with Parent 0 beneath it.
        /// </summary>
        private void CategoryTree_Load(object sender, EventArgs e)
        {
            DataTable data = Database.ExecuteDataTable("SELECT * FROM Category WHERE Parent IS NULL OR Parent = 0 ORDER BY Name");
            foreach (DataRow row in data.Rows)
            {
                // From SELECT *, column 0 is taken as the ID and column 1 as the name, by
                // position.
                TreeNode node = new TreeNode(row[1].ToString());
                node.Tag = row[0].ToString();
                CTree.Nodes.Add(node);
            }
            BuildRecursive(CTree.Nodes);
            AddEmpty();
            CTree.ExpandAll();
        }
        private void AddEmpty()
        {
            TreeNode node = new TreeNode("Новая категория");
            node.Tag = "0";
            CTree.Nodes.Add(node);
        }
        /// <summary>
        /// Checks run in order: an empty name, then no selection, then an unsaved parent. Only when
        /// all three pass does the node reach the database.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            if (NodeName.Text == string.Empty)
                MessageBox.Show("Название категории не может быть пустым.", "Ошибка");
            else
            {
                if (CTree.SelectedNode == null)
                    MessageBox.Show("Нет выделенного узла в дереве.", "Ошибка");
                else if (CTree.SelectedNode.Parent != null && CTree.SelectedNode.Parent.Tag.ToString() == "0")
                    MessageBox.Show("Сначала сохраните родительскую категорию.", "Ошибка");
                else
                {
                    // Tag "0" means the node is not yet stored, so the form inserts it and reads
                    // the new ID from last_insert_rowid in the same batch. Any other tag is an
                    // existing ID, and only the name is updated.
                    if (CTree.SelectedNode.Tag.ToString() == "0")
                    {
                        string result;
                        if (CTree.SelectedNode.Parent == null)
                        {
                            result = Database.ExecuteScalar(string.Format("INSERT INTO Category (Name) VALUES ('{0}') ; SELECT last_insert_rowid()", NodeName.Text.Replace("'", "''"))).ToString();
                        }
                        else
                        {
                            // The parent's ID comes from its tag; a child of an unsaved node
                            // was refused above, as it would get Parent 0 and load as a root.
                            result = Database.ExecuteScalar(string.Format("INSERT INTO Category (Name,Parent) VALUES ('{0}',{1}); SELECT last_insert_rowid()", NodeName.Text.Replace("'", "''"), CTree.SelectedNode.Parent.Tag)).ToString();
                        }
                        CTree.SelectedNode.Tag = result;
                        // Only a saved top-level placeholder spawns a new one, so one empty root
                        // stays at the end of the list; a root from the add button is red.
                        if (CTree.SelectedNode.Parent == null && CTree.SelectedNode.BackColor != Color.Red)
                            AddEmpty();
                    }
                    else
                    {
                        Database.ExecuteNonQuery(string.Format
                        ("UPDATE Category SET Name='{0}' WHERE ID={1}", NodeName.Text.Replace("'", "''"), CTree.SelectedNode.Tag));
                    }
                    // The node is changed only after the write succeeds. Color.Empty clears the
                    // red mark given to nodes from the add button.
                    CTree.SelectedNode.Text = NodeName.Text;
                    CTree.SelectedNode.BackColor = Color.Empty;
                    CTree.Refresh();
                    Database.RebuildExpenseCategory();
                }
            }
        }
        /// <summary>
        /// Works depth-first. For each node, one query fetches the rows whose Parent equals the
        /// node's tag and adds them as children, then the method recurses into those new children.
        /// A tree of n nodes therefore costs n queries. Example: root 3 with child 7 queries
        /// Parent=3, adds 7, then queries Parent=7 for its children.
        /// </summary>
        private void BuildRecursive(TreeNodeCollection oNodes)
        {
            foreach (TreeNode node in oNodes)
            {
                DataTable data = Database.ExecuteDataTable("SELECT * FROM Category WHERE Parent=" + node.Tag);
                foreach (DataRow row in data.Rows)
                {
                    TreeNode innerNode = new TreeNode(row[1].ToString());
                    innerNode.Tag = row[0].ToString();
                    node.Nodes.Add(innerNode);
                }
                BuildRecursive(node.Nodes);
            }
        }
        private void addButton_Click(object sender, EventArgs e) //добавить категорию
        {
            TreeNode node = new TreeNode("Новая категория");
            // Tag here is the int 0, not the string. The other handlers compare Tag.ToString()
            // against "0", so both forms mean unsaved.
            node.Tag = 0;
            node.BackColor = Color.Red;
            // With nothing selected the new node becomes a root; otherwise it becomes a child of
            // the selected node.
            if (CTree.SelectedNode == null)
                CTree.Nodes.Add(node);
            else
                CTree.SelectedNode.Nodes.Add(node);
            // Setting SelectedNode fires AfterSelect, which loads the placeholder name into
            // NodeName ready for typing.
            CTree.SelectedNode = node;
        }
        private void CTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The whole name is selected so that typing replaces it.
            NodeName.Text = CTree.SelectedNode.Text;
            NodeName.SelectAll();
            NodeName.Focus();
        }
        private void menuCancel_Click(object sender, EventArgs e) //отмена
        {
            Close();
        }
        private void deleteButton_Click(object sender, EventArgs e) //удалить
        {
            if (CTree.SelectedNode == null)
                MessageBox.Show("Нет выделенного узла в дереве.", "Ошибка");
            else
            {
                // Deletes the row with the node's ID, then removes the node and all its children
                // from the view.
                Database.ExecuteNonQuery("DELETE FROM Category WHERE ID=" + CTree.SelectedNode.Tag);
                CTree.SelectedNode.Remove();
                Database.RebuildExpenseCategory();
            }
        }

        private void menuScreen_Click(object sender, EventArgs e) //повернуть
        {
            // The screen is rebuilt from scratch at the new orientation and reloaded from the
            // database. Unsaved nodes and typed text do not survive; the old controls and menu
            // are disposed.
            while (Controls.Count > 0) Controls[0].Dispose();
            mainMenu1.Dispose();
            // Toggles between Angle90 and Angle0; any other orientation becomes Angle90.
            SystemSettings.ScreenOrientation = SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle90 ? Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0 : Microsoft.WindowsCE.Forms.ScreenOrientation.Angle90;
            InitializeComponent();
            CategoryTree_Load(new object(), new EventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tree and form sizes come from Interface.WindowWidth and WindowHeight, so calling
        /// this again after a rotation lays the controls out for the new screen. The two image
        /// buttons are created through Interface.AddButton with this form and are not kept in
        /// fields.
        /// </summary>
        private void InitializeComponent()
        {
            mainMenu1 = new System.Windows.Forms.MainMenu();
            CTree = new System.Windows.Forms.TreeView();
            NodeName = new System.Windows.Forms.TextBox();
            button1 = new System.Windows.Forms.Button();
            SuspendLayout();
            MenuItem menuScreen = new MenuItem();
            menuScreen.Text = "Экран";
            menuScreen.Click += new EventHandler(menuScreen_Click);
            mainMenu1.MenuItems.Add(menuScreen);
            MenuItem menuCancel = new MenuItem();
            menuCancel.Text = "Отмена";
            menuCancel.Click += new EventHandler(menuCancel_Click);
            mainMenu1.MenuItems.Add(menuCancel);
            ImageButtonPDA addButton = Interface.AddButton(this, Interface.IsNonVGA ? Properties.Resources.add : Properties.Resources.add_vga, 48, 48, 5, 6);
            addButton.Click += new EventHandler(addButton_Click);
            ImageButtonPDA deleteButton = Interface.AddButton(this, Interface.IsNonVGA ? Properties.Resources.delete : Properties.Resources.delete_vga, 48, 48, 66, 6);
            deleteButton.Click += new EventHandler(deleteButton_Click);
            // 
            // CTree
            // 
            CTree.Indent = 31;
            CTree.Location = new Point(0, 106);
            CTree.Name = "CTree";
            CTree.Size = new Size(Interface.WindowWidth, Interface.WindowHeight - 210);
            CTree.TabIndex = 8;
            CTree.AfterSelect += new TreeViewEventHandler(CTree_AfterSelect);
            // 
            // NodeName
            // 
            NodeName.Location = new Point(5, 60);
            NodeName.Name = "NodeName";
            NodeName.Size = new Size(393, 41);
            NodeName.TabIndex = 13;
            // 
            // button1
            // 
            button1.BackColor = Color.Transparent;
            button1.Location = new Point(404, 60);
            button1.Name = "button1";
            button1.Size = new Size(72, 44);
            button1.TabIndex = 14;
            button1.Text = "OK";
            button1.Click += new EventHandler(button1_Click);
            // 
            // CategoryTree
            // 
            AutoScaleDimensions = new SizeF(192F, 192F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = false;
            // Location and Menu come before ClientSize: set after it, Mono shortens the client area
            // of a form without a control box.
            Location = new Point(0, 52);
            Menu = mainMenu1;
            ClientSize = new Size(Interface.WindowWidth, 536);
            ControlBox = false;
            Controls.Add(button1);
            Controls.Add(NodeName);
            Controls.Add(CTree);
            Name = "CategoryTree";
            Text = "Статьи расходов";
            Load += new EventHandler(CategoryTree_Load);
            ResumeLayout(false);
        }

    }
}
