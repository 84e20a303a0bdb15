/*
 * Shows log events in a dialog. The caller sets Message, whose label only shows when it is
 * non-empty, then calls AddEvents. Each event becomes one row: its level gives the icon and the
 * first column, and its message fills the second. The single button both accepts and cancels, so
 * the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Vellara.LogServices
{
    /// <summary>
    /// Dialog listing log events with their level, below an introductory message.
    /// </summary>
    public class LogForm : Form
    {
        private Label lbMessage;

        private ListView lvEvents;

        private ColumnHeader chLevel;

        private ColumnHeader chMessage;

        private Button btClose;

        private ImageList ilLevels;

        public LogForm() { InitializeComponent(); }

        /// <summary>
        /// Text shown above the list; the label is hidden while it is empty.
        /// </summary>
        public string Message
        {
            get => lbMessage.Text;
            set
            {
                lbMessage.Text = value;
                lbMessage.Visible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Adds the events to the list, in their order.
        /// </summary>
        public void AddEvents(IEnumerable<LogEvent> events)
        {
            if (events == null)
            {
                throw new ArgumentNullException(nameof(events));
            }

            // Suspends repainting while the rows are added, so the list redraws once at EndUpdate.
            lvEvents.BeginUpdate();
            foreach (LogEvent logEvent in events)
            {
                // The level's numeric value indexes ilLevels, whose images are added in LogLevel
                // order: Error 0, Warning 1, Info 2.
                var item = new ListViewItem(LevelText(logEvent.Level), (int)logEvent.Level);
                item.SubItems.Add(logEvent.Message);
                lvEvents.Items.Add(item);
            }
            lvEvents.EndUpdate();
        }

        private static string LevelText(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Error:
                    return "Erreur";
                case LogLevel.Warning:
                    return "Avertissement";
                // Info and any other value show as information.
                default:
                    return "Information";
            }
        }

        private void InitializeComponent()
        {
            this.lbMessage = new Label();
            this.lvEvents = new ListView();
            this.chLevel = new ColumnHeader();
            this.chMessage = new ColumnHeader();
            this.btClose = new Button();
            this.ilLevels = new ImageList();
            this.SuspendLayout();
            // 
            // ilLevels (in the order of LogLevel)
            // 
            this.ilLevels.ImageSize = new Size(16, 16);
            this.ilLevels.Images.Add(SystemIcons.Error);
            this.ilLevels.Images.Add(SystemIcons.Warning);
            this.ilLevels.Images.Add(SystemIcons.Information);
            // 
            // lbMessage
            // 
            this.lbMessage.Dock = DockStyle.Top;
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Padding = new Padding(0, 6, 0, 6);
            this.lbMessage.Size = new Size(560, 48);
            this.lbMessage.TabIndex = 0;
            this.lbMessage.Visible = false;
            // 
            // lvEvents
            // 
            this.lvEvents.Dock = DockStyle.Fill;
            this.lvEvents.Columns.AddRange(new[] { this.chLevel, this.chMessage });
            this.lvEvents.FullRowSelect = true;
            this.lvEvents.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvEvents.Name = "lvEvents";
            this.lvEvents.Size = new Size(548, 262);
            this.lvEvents.SmallImageList = this.ilLevels;
            this.lvEvents.TabIndex = 1;
            this.lvEvents.View = System.Windows.Forms.View.Details;
            // 
            // chLevel
            // 
            this.chLevel.Text = "Niveau";
            this.chLevel.Width = 110;
            // 
            // chMessage
            // 
            this.chMessage.Text = "Message";
            this.chMessage.Width = 430;
            // 
            // btClose
            // 
            this.btClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btClose.DialogResult = DialogResult.OK;
            this.btClose.Location = new Point(479, 324);
            this.btClose.Name = "btClose";
            this.btClose.Size = new Size(75, 23);
            this.btClose.TabIndex = 2;
            this.btClose.Text = "&Fermer";
            this.btClose.UseVisualStyleBackColor = true;
            // 
            // LogForm
            // 
            this.AcceptButton = this.btClose;
            this.CancelButton = this.btClose;
            this.ClientSize = new Size(560, 355);
            this.Controls.Add(this.lvEvents);
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.btClose);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(320, 200);
            this.Padding = new Padding(6, 0, 6, 38);
            this.Name = "LogForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
