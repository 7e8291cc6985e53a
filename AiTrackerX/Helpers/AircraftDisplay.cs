using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AiTrackerX.Helpers
{
    /// <summary>
    /// Change models window: the network players (the player table) and the AI models of the
    /// aircraft list; Change model shows the selected player with the selected model. One instance
    /// at a time through Instance, rebuilt after each close.
    /// </summary>
    public class AircraftDisplay : Form
    {
        private static AircraftDisplay instance;
        private DataGridView gridPlayers = new DataGridView();
        private ComboBox comboModels = new ComboBox();
        private Button buttonChange = new Button();

        private AircraftDisplay()
        {
            Text = "AiTracker X - Change models";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ClientSize = new Size(520, 300);
            gridPlayers.SetBounds(10, 10, 500, 220);
            gridPlayers.ReadOnly = true;
            gridPlayers.AllowUserToAddRows = false;
            gridPlayers.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridPlayers.MultiSelect = false;
            comboModels.SetBounds(10, 240, 370, 25);
            comboModels.DropDownStyle = ComboBoxStyle.DropDownList;
            buttonChange.SetBounds(390, 238, 120, 25);
            buttonChange.Text = "Change model";
            buttonChange.Click += new EventHandler(buttonChange_Click);
            Controls.Add(gridPlayers);
            Controls.Add(comboModels);
            Controls.Add(buttonChange);
            FormClosed += delegate { instance = null; };
        }

        public static AircraftDisplay Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AircraftDisplay();
                }
                return instance;
            }
        }

        /// <summary>
        /// Shows the network players and the models to choose from.
        /// </summary>
        public void ShowNW()
        {
            gridPlayers.DataSource = MainDialog.Instance.playerTable;
            comboModels.Items.Clear();
            foreach (String model in Definitions.Instance.AIModels)
            {
                comboModels.Items.Add(model);
            }
            comboModels.SelectedItem = Definitions.Instance.AISelectedModel;
            Show();
            BringToFront();
        }

        private void buttonChange_Click(object sender, EventArgs e)
        {
            if (gridPlayers.CurrentRow == null || comboModels.SelectedItem == null) return;
            int id = (int)((DataRowView)gridPlayers.CurrentRow.DataBoundItem)["Id"];
            MainDialog.Instance.Network_ChangeModelForPlayer(id, (String)comboModels.SelectedItem);
        }
    }
}
