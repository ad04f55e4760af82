/*
 * A minimal fixed-size dialog that the plugins name as their interface; it closes itself as soon
 * as it loads.
 */
#nullable disable
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Tekla.Structures.Dialog;

namespace SelreVio
{
	public class SelreVioWindow : PluginFormBase
	{
		// UI COMPONENT
		private IContainer components = null;

        public SelreVioWindow()
        {
            InitializeComponents();
        }

        protected override void OnLoad(EventArgs e)
		{
			Close();
        }

        /// <summary>
        /// Disposes the container only when called from Dispose rather than from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a fixed, topmost dialog of 284 by 124 client pixels, with no maximize or
        /// minimize boxes, titled from PluginStrings.PluginAPTitle and scaled by font.
        /// </summary>
        private void InitializeComponents()
        {
            SuspendLayout();

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            BackColor = SystemColors.ButtonHighlight;
            ClientSize = new Size(284, 124);
            FormBorderStyle = FormBorderStyle.FixedDialog;

            MaximizeBox = false;
            MinimizeBox = false;
            Name = PluginStrings.PluginAPTitle;
            Text = PluginStrings.PluginAPTitle;
            TopMost = true;

            ResumeLayout(false);
        }
    }
}
