using System;
using System.Windows.Forms;
using System.Drawing;

namespace MyKomponents
{
    /// <summary>
    /// Represents a Messagebox window
    /// </summary>
    public static class MyMessageBox
    {
        #region Felder
        /// <summary>
        /// All controls are static and rebuilt on every call, so only one dialog can be built or
        /// shown at a time.
        /// </summary>
        private static Form messageForm;
        private static Label label_text;
        private static PictureBox pictureBox_icon;
        private static CheckBox checkbox_always;
        private static bool _always = false;
        private static Panel panel_text = null;
        private static Panel panel_buttons = null;
        #endregion

        /// <summary>
        /// Displays the messagebox
        /// </summary>
        /// <param name="titel">Caption of the Window</param>
        /// <param name="message">Maintext</param>
        /// <param name="icon">Icon in Message box</param>
        /// <param name="button">Combination of Buttons</param>
        /// <returns>A value of the clicked button</returns>
        public static MyMessageBoxResult ShowDialog(string titel, string message, MyMessageBoxIcon icon, MyMessageBoxButtons button)
        {
            return ShowDialog(null, titel, message, icon, button);
        }
        /// <summary>
        /// Displays the messagebox
        /// </summary>
        /// <param name="titel">Caption of the Window</param>
        /// <param name="message">Maintext</param>
        /// <param name="icon">Icon in Message box</param>
        /// <param name="button">Combination of Buttons</param>
        /// <param name="Always">Displays if an option to stop asking the same question should be displayed</param>
        /// <returns>A value of the clicked button</returns>
        public static MyMessageBoxResultSet ShowDialog(string titel, string message, MyMessageBoxIcon icon, MyMessageBoxButtons button, bool Always)
        {
            return ShowDialog(null, titel, message, icon, button, Always);
        }
        /// <summary>
        /// Displays the messagebox
        /// </summary>
        /// <param name="owner">The owner of the MessageBox for center-parenting</param>
        /// <param name="titel">Caption of the Window</param>
        /// <param name="message">Maintext</param>
        /// <param name="icon">Icon in Message box</param>
        /// <param name="button">Combination of Buttons</param>
        /// <returns>A value of the clicked button</returns>
        public static MyMessageBoxResult ShowDialog(Form owner, string titel, string message, MyMessageBoxIcon icon, MyMessageBoxButtons button)
        {
            // The overloads share static fields, so each call resets the checkbox flag before
            // building a new form; CreateForm reads _always for visibility and client size.
            _always = false;
            // Order matters: CreateForm must run first because CreateButtons and CreateIcon write
            // into the panels and controls it creates.
            CreateForm();
            CreateButtons(button);
            CreateIcon(icon);

            label_text.Text = message;
            messageForm.Text = titel; 
            
            if (owner != null)
            {
                // Centres the dialog on the owner using the form size before it is shown. For an
                // owner at (100, 100) sized 600x400 and a 300x142 form, the dialog lands at (250,
                // 229).
                messageForm.StartPosition = FormStartPosition.Manual;
                messageForm.Location = new Point(owner.Location.X + owner.Size.Width / 2 - messageForm.Size.Width / 2, owner.Location.Y + owner.Height / 2 - messageForm.Size.Height / 2);
            }

            // The dialog's DialogResult is mapped to MyMessageBoxResult by its number; this relies
            // on MyMessageBoxResult using the same numbers as the DialogResult each button carries
            // (1 to 7).
            MyMessageBoxResult dialogresult = (MyMessageBoxResult)messageForm.ShowDialog();
            messageForm.Dispose();
            return dialogresult;
        }
        /// <summary>
        /// Displays the messagebox
        /// </summary>
        /// <param name="owner">The owner of the MessageBox for center-parenting</param>
        /// <param name="titel">Caption of the Window</param>
        /// <param name="message">Maintext</param>
        /// <param name="icon">Icon in Message box</param>
        /// <param name="button">Combination of Buttons</param>
        /// <param name="Always">Displays if an option to stop asking the same question should be displayed</param>
        /// <returns>A value of the clicked button</returns>
        public static MyMessageBoxResultSet ShowDialog(Form owner, string titel, string message, MyMessageBoxIcon icon, MyMessageBoxButtons button, bool Always)
        {
            _always = Always;
            CreateForm();
            CreateButtons(button);
            CreateIcon(icon);

            label_text.Text = message;
            messageForm.Text = titel;

            // Centering is left to ShowDialog(owner) here, unlike the overload without the
            // checkbox, which computes Location itself.
            MyMessageBoxResult dialogresult = (MyMessageBoxResult)messageForm.ShowDialog(owner);
            messageForm.Dispose();
            // The checkbox state is read after the dialog closes; it is always part of the result
            // set, even when the checkbox was hidden.
            return new MyMessageBoxResultSet(dialogresult,checkbox_always.Checked);
        }

        /// <summary>
        /// Creates the dialog form
        /// </summary>
        private static void CreateForm()
        {
            panel_buttons = new Panel();
            panel_text = new Panel();
            messageForm = new Form();
            label_text = new Label();
            pictureBox_icon = new PictureBox();
            checkbox_always = new CheckBox();
            //
            // checkbox_always
            //
            checkbox_always.Location = new Point(100, 43);
            checkbox_always.Text = "Nicht mehr fragen";
            checkbox_always.TextAlign = ContentAlignment.MiddleLeft;
            checkbox_always.AutoSize = true;
            checkbox_always.TabIndex = 0;
            // The checkbox is always created and added, but only shown when requested; the result
            // set reads its Checked state either way.
            checkbox_always.Visible = _always;
            //
            // label_text
            //
            label_text.Location = new Point(64, 9);
            label_text.Size = new System.Drawing.Size(208, 41);
            //
            // pictureBox_icon
            //
            pictureBox_icon.Location = new Point(3, 9);
            pictureBox_icon.Size = new System.Drawing.Size(54, 41);
            pictureBox_icon.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox_icon.TabStop = false;
            //
            // panel_text
            //
            panel_text.Dock = DockStyle.Fill;
            panel_text.Controls.Add(pictureBox_icon);
            panel_text.Controls.Add(label_text);
            panel_text.BackColor = SystemColors.Window;
            //
            // panel_buttons
            //
            panel_buttons.Dock = DockStyle.Bottom;
            // With the checkbox the panel is 30 px taller: the buttons sit 30 px higher and the
            // checkbox below them.
            panel_buttons.Height = _always ? 80 : 50;
            panel_buttons.Controls.Add(checkbox_always);
            panel_buttons.BackColor = SystemColors.Control;
            //
            // Messageform
            //
            messageForm.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            messageForm.AutoScaleMode = AutoScaleMode.Font;
            // The taller client size leaves room for the checkbox below the buttons.
            if (_always)
                messageForm.ClientSize = new System.Drawing.Size(299, 156);
            else
                messageForm.ClientSize = new System.Drawing.Size(284, 103);                
            messageForm.Controls.Add(panel_buttons);
            messageForm.Controls.Add(panel_text);
            // Bringing the fill panel to the front makes docking lay out the bottom button panel
            // first, so the text panel fills only the remaining space.
            panel_text.BringToFront();
            messageForm.MaximizeBox = false;
            messageForm.MinimizeBox = false;
            messageForm.ShowInTaskbar = false;
            messageForm.ResumeLayout(false);
        }
        /// <summary>
        /// Returns the minimum size of a button relative to the needed textsize
        /// </summary>
        /// <param name="b">a button you want to size</param>
        /// <param name="text">a stringarray with all strings you need to display on the button one after another</param>
        /// <returns>The minimum width of the button in px</returns>
        private static int TextSize(Button b, string[] text)
        {
            // Measures every caption with the default font and returns the widest plus 10 px, so
            // buttons sharing this width all fit their text. A width of 72.6 px yields 82.
            Graphics g = b.CreateGraphics();
            float size = 0;
            float testsize = 0;

            foreach (string s in text)
            {
                testsize = g.MeasureString(s, SystemFonts.DefaultFont).Width;
                if (size < testsize) size = testsize;
            }
            g.Dispose();
            return (int)Math.Floor(size) + 10;
        }
        /// <summary>
        /// Creates all Buttons regarding to the selected Button-Combination
        /// </summary>
        /// <param name="buttons">The button combination you need</param>
        private static void CreateButtons(MyMessageBoxButtons buttons)
        {
            Button newbutton = null;
            int width = 0;
            switch (buttons)
            {
                case MyMessageBoxButtons.AbbrechenÜberschreibenResume:
                    newbutton = new Button();
                    width = TextSize(newbutton, new string[]{"Abbrechen","Überschreiben","Resume"});
                    newbutton.Text = "Abbrechen";
                    newbutton.Width = width;
                    // The first of three buttons sits centred at one sixth of the panel width. The
                    // panel's client size here is read before the form lays it out, so positions
                    // come from its initial size and the height set in CreateForm.
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 6 - newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    // Each button carries the DialogResult with the number of its MyMessageBoxResult,
                    // since ShowDialog maps the result back by number.
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Abort;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Überschreiben";
                    newbutton.Width = width;
                    System.Diagnostics.Debug.WriteLine(newbutton.Size);
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 - newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Überschreiben;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Resume";
                    newbutton.Width = width;
                    System.Diagnostics.Debug.WriteLine(newbutton.Size);
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 + newbutton.Width / 2 + 10, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Resume;
                    panel_buttons.Controls.Add(newbutton);
                    break;
                case MyMessageBoxButtons.JaNein:
                    newbutton = new Button();
                    newbutton.Text = "Ja";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 4 - newbutton.Width / 2 - 10, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Ja;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Nein";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 + newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Nein;
                    panel_buttons.Controls.Add(newbutton);
                    break;
                case MyMessageBoxButtons.JaNeinCancel:
                    newbutton = new Button();
                    newbutton.Text = "Ja";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 4 - newbutton.Width / 2-10, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Ja;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Nein";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 - newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Nein;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Cancel";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 + newbutton.Width / 2 + 10, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Cancel;
                    panel_buttons.Controls.Add(newbutton);
                    break;
                case MyMessageBoxButtons.OK:
                    newbutton = new Button();
                    newbutton.Text = "OK";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 - newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.OK;
                    panel_buttons.Controls.Add(newbutton);
                    break;
                case MyMessageBoxButtons.OKCancel:
                    newbutton = new Button();
                    newbutton.Text = "OK";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 4 - newbutton.Width / 2-10, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.OK;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Cancel";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 + newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Cancel;
                    panel_buttons.Controls.Add(newbutton);
                    break;
                case MyMessageBoxButtons.ÜberschreibenCancel:
                    newbutton = new Button();
                    newbutton.Text = "Überschreiben";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 4 - newbutton.Width / 2-10, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Überschreiben;
                    panel_buttons.Controls.Add(newbutton);

                    newbutton = new Button();
                    newbutton.Text = "Cancel";
                    newbutton.Location = new Point(panel_buttons.ClientSize.Width / 2 + newbutton.Width / 2, _always ? panel_buttons.ClientSize.Height - 70 : panel_buttons.ClientSize.Height - 40);
                    newbutton.DialogResult = (DialogResult)MyMessageBoxResult.Cancel;
                    panel_buttons.Controls.Add(newbutton);
                    break;
            }
        }
        /// <summary>
        /// Creates the regarding System Icon
        /// </summary>
        /// <param name="icon">the icon value you need</param>
        private static void CreateIcon(MyMessageBoxIcon icon)
        {
            // MyMessageBoxIcon.None matches no case, so the picture box and form icon stay at
            // their defaults.
            switch (icon)
            {
                case MyMessageBoxIcon.Asterisk:
                    pictureBox_icon.Image = SystemIcons.Asterisk.ToBitmap();
                    messageForm.Icon = SystemIcons.Asterisk;
                    break;
                case MyMessageBoxIcon.Error:
                    pictureBox_icon.Image = SystemIcons.Error.ToBitmap();
                    messageForm.Icon = SystemIcons.Error;
                    break;
                case MyMessageBoxIcon.Exclamation:
                    pictureBox_icon.Image = SystemIcons.Exclamation.ToBitmap();
                    messageForm.Icon = SystemIcons.Exclamation;
                    break;
                case MyMessageBoxIcon.Hand:
                    pictureBox_icon.Image = SystemIcons.Hand.ToBitmap();
                    messageForm.Icon = SystemIcons.Hand;
                    break;
                case MyMessageBoxIcon.Information:
                    pictureBox_icon.Image = SystemIcons.Information.ToBitmap();
                    messageForm.Icon = SystemIcons.Information;
                    break;
                case MyMessageBoxIcon.Question:
                    pictureBox_icon.Image = SystemIcons.Question.ToBitmap();
                    messageForm.Icon = SystemIcons.Question;
                    break;
                case MyMessageBoxIcon.Stop:
                    // Stop uses an icon from this class's embedded resources under the key "Stop"
                    // rather than a system icon; a missing resource makes the Icon cast fail.
                    Icon stop = (Icon)new System.ComponentModel.ComponentResourceManager(typeof(MyMessageBox)).GetObject("Stop");
                    pictureBox_icon.Image = stop.ToBitmap();
                    // The form icon is the loaded resource itself, so no native icon handle is left behind.
                    messageForm.Icon = stop;
                    break;
                case MyMessageBoxIcon.Warning:
                    pictureBox_icon.Image = SystemIcons.Warning.ToBitmap();
                    messageForm.Icon = SystemIcons.Warning;
                    break;
            }
        }
    }

    /// <summary>
    /// Class for a complex Dialog result with all needed
    /// </summary>
    public class MyMessageBoxResultSet
    {
        private MyMessageBoxResult result;
        private bool always;
        /// <summary>
        /// Creates a resultset of the unique button id and the checkbox state
        /// </summary>
        /// <param name="result">The return value of the clicked Button</param>
        /// <param name="always">Stop asking state</param>
        public MyMessageBoxResultSet(MyMessageBoxResult result, bool always)
        {
            this.result = result;
            this.always = always;
        }
        /// <summary>
        /// The Dialog result
        /// </summary>
        public MyMessageBoxResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }
        /// <summary>
        /// The Stop Asking state
        /// </summary>
        public bool Always
        {
            get { return this.always; }
            set { this.always = value; }
        }
    }
}
