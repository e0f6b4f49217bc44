namespace NGAppStart
{
    partial class SplashScreen
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picSplashUtilityLogo = new System.Windows.Forms.PictureBox();
            this.txtCopyright = new System.Windows.Forms.TextBox();
            this.picSplashFooter = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picSplashUtilityLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSplashFooter)).BeginInit();
            this.SuspendLayout();
            // 
            // picSplashUtilityLogo
            // 
            this.picSplashUtilityLogo.Location = new System.Drawing.Point(0, 0);
            this.picSplashUtilityLogo.Name = "picSplashUtilityLogo";
            this.picSplashUtilityLogo.Size = new System.Drawing.Size(480, 200);
            this.picSplashUtilityLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picSplashUtilityLogo.TabIndex = 0;
            this.picSplashUtilityLogo.TabStop = false;
            // 
            // txtCopyright
            // 
            this.txtCopyright.BackColor = System.Drawing.Color.White;
            this.txtCopyright.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCopyright.Location = new System.Drawing.Point(0, 215);
            this.txtCopyright.Name = "txtCopyright";
            this.txtCopyright.ReadOnly = true;
            this.txtCopyright.Size = new System.Drawing.Size(480, 20);
            this.txtCopyright.TabIndex = 1;
            this.txtCopyright.TabStop = false;
            // 
            // picSplashFooter
            // 
            this.picSplashFooter.Location = new System.Drawing.Point(0, 240);
            this.picSplashFooter.Name = "picSplashFooter";
            this.picSplashFooter.Size = new System.Drawing.Size(480, 60);
            this.picSplashFooter.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picSplashFooter.TabIndex = 2;
            this.picSplashFooter.TabStop = false;
            // 
            // SplashScreen
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(480, 300);
            this.Controls.Add(this.picSplashFooter);
            this.Controls.Add(this.txtCopyright);
            this.Controls.Add(this.picSplashUtilityLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "SplashScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NGAppStart";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SplashScreen_FormClosed);
            this.Shown += new System.EventHandler(this.SplashScreen_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.picSplashUtilityLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSplashFooter)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.PictureBox picSplashUtilityLogo;
        public System.Windows.Forms.TextBox txtCopyright;
        public System.Windows.Forms.PictureBox picSplashFooter;
    }
}
