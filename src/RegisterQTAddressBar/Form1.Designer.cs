namespace RegisterQTAddressBar {
    partial class Form1 {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.labelSelectAction = new System.Windows.Forms.Label();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelRight = new System.Windows.Forms.Panel();
            this.panelStart = new System.Windows.Forms.Panel();
            this.labelVer = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelStartDesc = new System.Windows.Forms.Label();
            this.panelAction = new System.Windows.Forms.Panel();
            this.labelTitleChoose = new System.Windows.Forms.Label();
            this.checkBoxUninstall = new System.Windows.Forms.CheckBox();
            this.panelFinished = new System.Windows.Forms.Panel();
            this.labelEndStatus = new System.Windows.Forms.Label();
            this.labelInstruct = new System.Windows.Forms.Label();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.panelBottom.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelStart.SuspendLayout();
            this.panelAction.SuspendLayout();
            this.panelFinished.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSelectAction
            // 
            this.labelSelectAction.AutoSize = true;
            this.labelSelectAction.Location = new System.Drawing.Point(28, 111);
            this.labelSelectAction.Name = "labelSelectAction";
            this.labelSelectAction.Size = new System.Drawing.Size(139, 13);
            this.labelSelectAction.TabIndex = 0;
            this.labelSelectAction.Text = "install or uninstall QTAddressBar?";
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(380, 15);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(64, 25);
            this.buttonNext.TabIndex = 4;
            this.buttonNext.Text = "Next";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(450, 15);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(64, 25);
            this.buttonExit.TabIndex = 5;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonExit);
            this.panelBottom.Controls.Add(this.buttonNext);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 336);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(526, 52);
            this.panelBottom.TabIndex = 11;
            // 
            // panelRight
            // 
            this.panelRight.BackColor = System.Drawing.Color.White;
            this.panelRight.Controls.Add(this.panelStart);
            this.panelRight.Controls.Add(this.panelAction);
            this.panelRight.Controls.Add(this.panelFinished);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRight.Location = new System.Drawing.Point(132, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(394, 336);
            this.panelRight.TabIndex = 12;
            // 
            // panelStart
            // 
            this.panelStart.Controls.Add(this.labelVer);
            this.panelStart.Controls.Add(this.labelTitle);
            this.panelStart.Controls.Add(this.labelStartDesc);
            this.panelStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelStart.Location = new System.Drawing.Point(0, 0);
            this.panelStart.Name = "panelStart";
            this.panelStart.Size = new System.Drawing.Size(394, 336);
            this.panelStart.TabIndex = 9;
            // 
            // labelVer
            // 
            this.labelVer.AutoSize = true;
            this.labelVer.Location = new System.Drawing.Point(28, 298);
            this.labelVer.Name = "labelVer";
            this.labelVer.Size = new System.Drawing.Size(103, 13);
            this.labelVer.TabIndex = 2;
            this.labelVer.Text = "QTAddressBar ver 0.9.5";
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTitle.Location = new System.Drawing.Point(18, 19);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(251, 38);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Welcome to the Setup Wizard\r\nof QTAddressBar";
            // 
            // labelStartDesc
            // 
            this.labelStartDesc.AutoSize = true;
            this.labelStartDesc.Location = new System.Drawing.Point(28, 111);
            this.labelStartDesc.Name = "labelStartDesc";
            this.labelStartDesc.Size = new System.Drawing.Size(265, 65);
            this.labelStartDesc.TabIndex = 1;
            this.labelStartDesc.Text = "This will install / uninstall QTAddressBar on your computer.\r\n\r\n\r\n\r\nClick Next to continue, or Exit to cancel.";
            // 
            // panelAction
            // 
            this.panelAction.Controls.Add(this.labelTitleChoose);
            this.panelAction.Controls.Add(this.labelSelectAction);
            this.panelAction.Controls.Add(this.checkBoxUninstall);
            this.panelAction.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAction.Location = new System.Drawing.Point(0, 0);
            this.panelAction.Name = "panelAction";
            this.panelAction.Size = new System.Drawing.Size(394, 336);
            this.panelAction.TabIndex = 9;
            // 
            // labelTitleChoose
            // 
            this.labelTitleChoose.AutoSize = true;
            this.labelTitleChoose.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTitleChoose.Location = new System.Drawing.Point(18, 19);
            this.labelTitleChoose.Name = "labelTitleChoose";
            this.labelTitleChoose.Size = new System.Drawing.Size(123, 19);
            this.labelTitleChoose.TabIndex = 2;
            this.labelTitleChoose.Text = "Choose action";
            // 
            // checkBoxUninstall
            // 
            this.checkBoxUninstall.AutoSize = true;
            this.checkBoxUninstall.Location = new System.Drawing.Point(34, 219);
            this.checkBoxUninstall.Name = "checkBoxUninstall";
            this.checkBoxUninstall.Size = new System.Drawing.Size(117, 17);
            this.checkBoxUninstall.TabIndex = 1;
            this.checkBoxUninstall.Text = "Uninstall QTAddressBar";
            this.checkBoxUninstall.UseVisualStyleBackColor = true;
            // 
            // panelFinished
            // 
            this.panelFinished.Controls.Add(this.labelEndStatus);
            this.panelFinished.Controls.Add(this.labelInstruct);
            this.panelFinished.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelFinished.Location = new System.Drawing.Point(0, 0);
            this.panelFinished.Name = "panelFinished";
            this.panelFinished.Size = new System.Drawing.Size(394, 336);
            this.panelFinished.TabIndex = 9;
            // 
            // labelEndStatus
            // 
            this.labelEndStatus.AutoSize = true;
            this.labelEndStatus.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelEndStatus.Location = new System.Drawing.Point(18, 19);
            this.labelEndStatus.Name = "labelEndStatus";
            this.labelEndStatus.Size = new System.Drawing.Size(224, 17);
            this.labelEndStatus.TabIndex = 0;
            this.labelEndStatus.Text = "Installation finished succesfully.";
            // 
            // labelInstruct
            // 
            this.labelInstruct.AutoSize = true;
            this.labelInstruct.Location = new System.Drawing.Point(28, 111);
            this.labelInstruct.Name = "labelInstruct";
            this.labelInstruct.Size = new System.Drawing.Size(259, 13);
            this.labelInstruct.TabIndex = 1;
            this.labelInstruct.Text = "To enable QTAddressBar, you need to log off  computer.";
            // 
            // panelLeft
            // 
            this.panelLeft.BackgroundImage = Res_Files.installer;
            this.panelLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(132, 336);
            this.panelLeft.TabIndex = 10;
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(526, 388);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = ASSEMBLYNAME_PRODUCTMAIN;
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panelBottom.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelStart.ResumeLayout(false);
            this.panelStart.PerformLayout();
            this.panelAction.ResumeLayout(false);
            this.panelAction.PerformLayout();
            this.panelFinished.ResumeLayout(false);
            this.panelFinished.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelSelectAction;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelStart;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panelAction;
        private System.Windows.Forms.Label labelStartDesc;
        private System.Windows.Forms.Panel panelFinished;
        private System.Windows.Forms.Label labelInstruct;
        private System.Windows.Forms.Label labelEndStatus;
        private System.Windows.Forms.Label labelTitleChoose;
        private System.Windows.Forms.CheckBox checkBoxUninstall;
        private System.Windows.Forms.Label labelVer;
    }
}
