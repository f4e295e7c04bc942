/*
 * A PropertyGrid is bound to the shared DDSUserSettings.Default, and the settings are saved on
 * request. The form then hands over to a single, lazily created FDRForm, setting EntryMenu's step
 * code and hiding itself. Closing this form closes EntryMenu's main form.
 */
using System;
using System.Windows.Forms;
using vs.Properties;

namespace vs.com.dalbero.gardenor.fdr.luxand.view
{
    /// <summary>
    /// 人臉辨識設定(流程FDRCONFIG)：修改並儲存設定，進入人臉辨識
    /// </summary>
    public partial class FDRConfigForm : Form
    {
        /// <summary>
        /// 人臉辨識畫面(唯一實例)
        /// </summary>
        private FDRForm m_fdrForm = null;

        /// <summary>
        /// 獲取或設定FDRConfigForm的實例
        /// </summary>
        private static FDRConfigForm m_FDRConfigForm;
        public static FDRConfigForm s_FDRConfigForm { get { return m_FDRConfigForm; } set { m_FDRConfigForm = value; } }

        public FDRConfigForm()
        {
            // The static instance is set before InitializeComponent, so it points to this form
            // from construction on; a second FDRConfigForm would replace it.
            s_FDRConfigForm = this;
            InitializeComponent();
            pgSettings.SelectedObject = DDSUserSettings.Default;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Grid edits change the settings object directly; nothing is written out until Save.
            DDSUserSettings.Default.Save();
            lbMsg.Text = "設定已儲存";
        }

        private void btnFDR_Click(object sender, EventArgs e)
        {
            // The same FDRForm is reused on each click, so its state carries across visits; it is
            // not disposed here.
            if (m_fdrForm == null)
            {
                m_fdrForm = new FDRForm();
            }

            // s_STEP_CODE is static on EntryMenu, so this marks the face recognition step for the
            // whole program.
            EntryMenu.s_STEP_CODE = EntryMenu.STEP_CODE.FDR;
            m_fdrForm.Show();
            this.Hide();
        }

        /// <summary>
        /// 關閉設定畫面即結束Kiosk
        /// </summary>
        private void FDRConfigForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            EntryMenu.s_EntryMenu.Close();
        }
    }
}
