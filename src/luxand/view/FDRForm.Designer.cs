using System;
using System.Drawing;
using ZXing;
using System.Threading;
using System.Windows.Forms;
using vs.com.dalbero.gardenor.fdr.luxand.controller;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.fdr.luxand.model;
using vs.com.dalbero.gardenor.fdr.config;
using vs.com.dalbero.gardenor.fdr.luxand.view;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.helper;
using vs.com.dalbero.gardenor.fdr.auto_update.controller;
using System.Net.NetworkInformation;
namespace vs.com.dalbero.gardenor.fdr.luxand.view
{
    partial class FDRForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        private Label lbEmpNo;
        private Label lbEmpName;
        private System.Windows.Forms.Timer tmrFREnable;
        private System.Windows.Forms.Timer tmrCardReader;
        private Label lbMsg;
        private Label label3;
        private Label lbCardID;
        private Panel panel1;
        private Label lbTitleMsg;
        private PictureBox pbFaceCapture;
        private PictureBox pbCameraView;
        private System.Windows.Forms.Timer tmrClear;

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
            this.tmrFREnable = new System.Windows.Forms.Timer(this.components);
            this.tmrCardReader = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbEmpNo = new System.Windows.Forms.Label();
            this.lbEmpName = new System.Windows.Forms.Label();
            this.lbMsg = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lbCardID = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbTitleMsg = new System.Windows.Forms.Label();
            this.pbFaceCapture = new System.Windows.Forms.PictureBox();
            this.pbCameraView = new System.Windows.Forms.PictureBox();
            this.tmrClear = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pbFaceCapture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCameraView)).BeginInit();
            this.SuspendLayout();
            // 
            // tmrFREnable
            // 
            this.tmrFREnable.Enabled = true;
            this.tmrFREnable.Interval = 200;
            this.tmrFREnable.Tick += new System.EventHandler(this.tmrFREnable_Tick);
            // 
            // tmrCardReader
            // 
            this.tmrCardReader.Interval = 500;
            this.tmrCardReader.Tick += new System.EventHandler(this.tmrCardReader_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label1.Location = new System.Drawing.Point(344, 116);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "工號:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label2.Location = new System.Drawing.Point(344, 168);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 30);
            this.label2.TabIndex = 0;
            this.label2.Text = "姓名:";
            // 
            // lbEmpNo
            // 
            this.lbEmpNo.AutoSize = true;
            this.lbEmpNo.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lbEmpNo.ForeColor = System.Drawing.Color.Blue;
            this.lbEmpNo.Location = new System.Drawing.Point(411, 116);
            this.lbEmpNo.Name = "lbEmpNo";
            this.lbEmpNo.Size = new System.Drawing.Size(120, 30);
            this.lbEmpNo.TabIndex = 0;
            this.lbEmpNo.Text = "(emp-no)";
            // 
            // lbEmpName
            // 
            this.lbEmpName.AutoSize = true;
            this.lbEmpName.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lbEmpName.ForeColor = System.Drawing.Color.Blue;
            this.lbEmpName.Location = new System.Drawing.Point(411, 168);
            this.lbEmpName.Name = "lbEmpName";
            this.lbEmpName.Size = new System.Drawing.Size(154, 30);
            this.lbEmpName.TabIndex = 0;
            this.lbEmpName.Text = "(emp-name)";
            // 
            // lbMsg
            // 
            this.lbMsg.AutoSize = true;
            this.lbMsg.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lbMsg.ForeColor = System.Drawing.Color.Red;
            this.lbMsg.Location = new System.Drawing.Point(344, 240);
            this.lbMsg.Name = "lbMsg";
            this.lbMsg.Size = new System.Drawing.Size(147, 30);
            this.lbMsg.TabIndex = 0;
            this.lbMsg.Text = "(message...)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label3.Location = new System.Drawing.Point(344, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 30);
            this.label3.TabIndex = 0;
            this.label3.Text = "卡號:";
            // 
            // lbCardID
            // 
            this.lbCardID.AutoSize = true;
            this.lbCardID.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lbCardID.ForeColor = System.Drawing.Color.Blue;
            this.lbCardID.Location = new System.Drawing.Point(411, 65);
            this.lbCardID.Name = "lbCardID";
            this.lbCardID.Size = new System.Drawing.Size(109, 30);
            this.lbCardID.TabIndex = 0;
            this.lbCardID.Text = "(card-id)";
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(314, 397);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(257, 80);
            this.panel1.TabIndex = 1;
            // 
            // lbTitleMsg
            // 
            this.lbTitleMsg.AutoSize = true;
            this.lbTitleMsg.Font = new System.Drawing.Font("Microsoft JhengHei", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lbTitleMsg.ForeColor = System.Drawing.Color.Red;
            this.lbTitleMsg.Location = new System.Drawing.Point(332, 9);
            this.lbTitleMsg.Name = "lbTitleMsg";
            this.lbTitleMsg.Size = new System.Drawing.Size(239, 31);
            this.lbTitleMsg.TabIndex = 2;
            this.lbTitleMsg.Text = "(Title Notice Msg...)";
            // 
            // pbFaceCapture
            // 
            this.pbFaceCapture.Location = new System.Drawing.Point(602, 65);
            this.pbFaceCapture.Name = "pbFaceCapture";
            this.pbFaceCapture.Size = new System.Drawing.Size(149, 144);
            this.pbFaceCapture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbFaceCapture.TabIndex = 3;
            this.pbFaceCapture.TabStop = false;
            // 
            // pbCameraView
            // 
            this.pbCameraView.Location = new System.Drawing.Point(13, 29);
            this.pbCameraView.Name = "pbCameraView";
            this.pbCameraView.Size = new System.Drawing.Size(290, 295);
            this.pbCameraView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbCameraView.TabIndex = 4;
            this.pbCameraView.TabStop = false;
            // 
            // FDRForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(779, 489);
            this.Controls.Add(this.pbCameraView);
            this.Controls.Add(this.pbFaceCapture);
            this.Controls.Add(this.lbTitleMsg);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbMsg);
            this.Controls.Add(this.lbEmpName);
            this.Controls.Add(this.lbCardID);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lbEmpNo);
            this.Controls.Add(this.label1);
            this.Name = "FDRForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FDRForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FDRForm_FormClosing);
            this.Load += new System.EventHandler(this.FDRForm_Load);
            this.VisibleChanged += new System.EventHandler(this.FDRForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pbFaceCapture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCameraView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
