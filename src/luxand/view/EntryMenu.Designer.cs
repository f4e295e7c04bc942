namespace vs.com.dalbero.gardenor.fdr.luxand.view
{
    partial class EntryMenu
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
            this.components = new System.ComponentModel.Container();
            this.lblVersionSpec = new System.Windows.Forms.Label();
            this.timerCount = new System.Windows.Forms.Timer(this.components);
            this.lblcount = new System.Windows.Forms.Label();
            this.btnCollect = new System.Windows.Forms.Button();
            this.btnRecognize = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblVersionSpec
            // 
            this.lblVersionSpec.AutoSize = true;
            this.lblVersionSpec.Location = new System.Drawing.Point(43, 313);
            this.lblVersionSpec.Name = "lblVersionSpec";
            this.lblVersionSpec.Size = new System.Drawing.Size(99, 12);
            this.lblVersionSpec.TabIndex = 0;
            this.lblVersionSpec.Text = "(number of records)";
            // 
            // timerCount
            // 
            this.timerCount.Interval = 1000;
            this.timerCount.Tick += new System.EventHandler(this.timerCount_Tick);
            // 
            // lblcount
            // 
            this.lblcount.AutoSize = true;
            this.lblcount.Location = new System.Drawing.Point(43, 344);
            this.lblcount.Name = "lblcount";
            this.lblcount.Size = new System.Drawing.Size(85, 12);
            this.lblcount.TabIndex = 1;
            this.lblcount.Text = "(last update time)";
            this.lblcount.Click += new System.EventHandler(this.lblcount_Click);
            // 
            // btnCollect
            // 
            this.btnCollect.Font = new System.Drawing.Font("Microsoft JhengHei", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnCollect.Location = new System.Drawing.Point(45, 43);
            this.btnCollect.Name = "btnCollect";
            this.btnCollect.Size = new System.Drawing.Size(316, 97);
            this.btnCollect.TabIndex = 2;
            this.btnCollect.Text = "特徵蒐集";
            this.btnCollect.UseVisualStyleBackColor = true;
            // 
            // btnRecognize
            // 
            this.btnRecognize.Font = new System.Drawing.Font("Microsoft JhengHei", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnRecognize.Location = new System.Drawing.Point(45, 168);
            this.btnRecognize.Name = "btnRecognize";
            this.btnRecognize.Size = new System.Drawing.Size(316, 100);
            this.btnRecognize.TabIndex = 3;
            this.btnRecognize.Text = "人臉辨識";
            this.btnRecognize.UseVisualStyleBackColor = true;
            this.btnRecognize.Click += new System.EventHandler(this.btnRecognize_Click);
            // 
            // EntryMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 429);
            this.Controls.Add(this.btnRecognize);
            this.Controls.Add(this.btnCollect);
            this.Controls.Add(this.lblcount);
            this.Controls.Add(this.lblVersionSpec);
            this.Name = "EntryMenu";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EntryMenu";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EntryMenu_FormClosed);
            this.Load += new System.EventHandler(this.EntryMenu_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblVersionSpec;
        private System.Windows.Forms.Timer timerCount;
        private System.Windows.Forms.Label lblcount;
        private System.Windows.Forms.Button btnCollect;
        private System.Windows.Forms.Button btnRecognize;
    }
}
