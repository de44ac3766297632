/*
 * Drives a window that lists the licence keys the license manager reports, lets the user activate
 * or rehost them, and offers a choice of UI language. Loading attaches the log, fills the language
 * box, sets the shared static proxy of HTTPSession from the saved settings and reads the keys.
 * Closing saves the settings and frees the log. Activation signs in with the product key, sends
 * the selected key's C2V or this machine's fingerprint with the sign-in token, and applies the
 * returned activation string. Rehosting turns a recipient file into an h2h file beside it, and
 * both actions end by re-reading the keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using EMS;
using LangUtil;
using LogUtil;
using Microsoft.Win32;

namespace Activation_Wizard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Read in Window_Loaded for the language and proxy, changed on each successful language
        /// switch, and written back only by Save in Window_Closed.
        /// </summary>
        private Settings settings = new Settings();
        /// <summary>
        /// The dictionary that the window texts, ReadKeys and the error boxes are localized
        /// through; LangBox_SelectionChanged reloads it.
        /// </summary>
        private LangDic langDic = new LangDic(true);

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppLog.AttachToTrace();
            AppLog.TraceAppInfo();

            // The texts of the window are recorded before any language is applied.
            LangDic.InitializeWnd(this);
            List<LangData> langList = new List<LangData>();
            // English comes first and has no dictionary, so index 0 is the fallback when neither
            // the saved nor the system language is listed.
            langList.Add(new LangData("English", "en", null));
            langList.AddRange(LangDic.FindAppDics(true));
            langBox.ItemsSource = langList;
            // The saved code wins, then the system language; if neither is listed the index stays
            // negative and Math.Max turns it into 0, English.
            int langIdx = LangData.LangCodeIndex(langList, settings.LangCode);
            if (langIdx < 0)
            {
                langIdx = LangData.LangCodeIndex(langList, LangDic.SysLangCode());
            }
            // Setting the index raises LangBox_SelectionChanged, which loads the dictionary,
            // localizes the window and stores the code in the settings.
            langBox.SelectedIndex = Math.Max(langIdx, 0);

            // Has to run before Activate_Click makes any HTTPSession, since the sessions use this
            // static proxy; an out-of-range stored mode parses to Unknown, in which InitSmart can
            // take host, port and user from the address text itself.
            HTTPSession.proxySettings.InitSmart(ProxySettings.ParseMode(settings.ProxyMode),
                settings.ProxyAddress, settings.ProxyPort, settings.ProxyUser, settings.ProxyPassword);
            HTTPSession.proxySettings.TraceSettings();

            ReadKeys();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            settings.Save();
            AppLog.DetachAndFree();
        }

        private void LangBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LangData lang = langBox.SelectedItem as LangData;
            // On a failed load the window keeps its current texts and the saved code stays as it
            // was.
            if (lang != null && langDic.LoadDic(lang))
            {
                langDic.LocalizeWnd(this);
                settings.LangCode = lang.Code;
            }
        }

        /// <summary>
        /// Also run after each activation or rehost to refresh the list. The status line shows the
        /// error left by CheckLmsRunning, while the error box reports the one left by GetSlKeys.
        /// Replacing ItemsSource drops the current key selection.
        /// </summary>
        private void ReadKeys()
        {
            if (rtu_win.CheckLmsRunning())
            {
                lmStatus.Text = langDic.LocalizeStr("License manager is running");
            }
            else
            {
                lmStatus.Text = langDic.LocalizeStr("License manager is not running") + ": " + rtu_win.rtuLastErr;
            }
            keyList.ItemsSource = rtu_win.GetSlKeys();
            if (rtu_win.rtuLastErr != rtu_win.RtuErr.StatusOk)
            {
                ShowRtuError(rtu_win.rtuLastErr);
            }
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Trimmed because the key is sent both as a form value and inside the URL path of
                // the activation request.
                string productKey = productKeyBox.Text.Trim();
                HTTPSession login = new HTTPSession("ws/loginByProductKey.ws",
                    new Dictionary<string, string> { { "productKey", productKey } }, null, "POST", false);
                // An error reply throws EMSException, which ends in ShowError; on success the
                // session keeps the JSESSIONID token that GetToken hands to the activation
                // request.
                login.processRequest();

                // The C2V of the selected key, or this machine's fingerprint for a new licence.
                rtu_win.KeyInfo key = keyList.SelectedItem as rtu_win.KeyInfo;
                string c2v;
                // On failure nothing is sent to the service and the license manager error is shown
                // instead.
                if (!(key != null ? rtu_win.GetKeyC2V(key.KeyId, out c2v) : rtu_win.GetLocalFgp(out c2v)))
                {
                    ShowRtuError(rtu_win.rtuLastErr);
                    return;
                }

                activation request = new activation();
                request.activationInput = new activationInput();
                // The C2V is the single attribute of the activation input, serialized into the
                // form field XML below.
                request.activationInput.activationAttribute = new activationAttribute[] {
                    new activationAttribute(activationAttributeAttributeName.C2V, c2v) };
                HTTPSession session = new HTTPSession("ws/productKey/" + productKey + "/activation.ws",
                    new Dictionary<string, string> { { "XML", EMSUtil.ObjectToXML(request) } }, login.GetToken(), "POST", false);
                // The cast relies on processRequest giving an XmlDocument for this POST reply; it
                // is then read back into an activation whose output carries the activation string.
                XmlDocument reply = (XmlDocument)session.processRequest();
                activation result = (activation)EMSUtil.XMLToObject(reply, typeof(activation));

                string ack;
                // DoUpdate gives an RtuErr value as an int, hence the casts for comparison and
                // display.
                int status = rtu_win.DoUpdate(result.activationOutput.activationString, out ack);
                if (status != (int)rtu_win.RtuErr.StatusOk)
                {
                    ShowRtuError((rtu_win.RtuErr)status);
                }
                // Keys are re-read even when the update failed, but not when an exception was
                // thrown.
                ReadKeys();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void Rehost_Click(object sender, RoutedEventArgs e)
        {
            rtu_win.KeyInfo key = keyList.SelectedItem as rtu_win.KeyInfo;
            // With no selection, or a key not marked rehostable, the button does nothing and shows
            // no message.
            if (key == null || !key.CanRehost)
            {
                return;
            }
            try
            {
                OpenFileDialog ridDialog = new OpenFileDialog();
                if (ridDialog.ShowDialog(this) != true)
                {
                    return;
                }
                string rid = File.ReadAllText(ridDialog.FileName);
                string host, h2h;
                // The host named by the recipient file is only used in the confirmation question.
                if (!rtu_win.GetRecipientHost(rid, out host))
                {
                    ShowRtuError(rtu_win.rtuLastErr);
                    return;
                }
                string question = String.Format("{0} {1} -> {2}?", langDic.LocalizeStr("Rehost key"), key.KeyId, host);
                if (MessageBox.Show(this, question, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
                if (!rtu_win.RehostKey(key.KeyId, rid, out h2h))
                {
                    ShowRtuError(rtu_win.rtuLastErr);
                    return;
                }
                // The h2h goes next to the recipient file, named after the key; IncFilename skips
                // names in use, so key 111 gives 111.h2h and, if that exists, 111 (2).h2h.
                string h2hPath = FileUtil.IncFilename(Path.GetDirectoryName(ridDialog.FileName), key.KeyId, "h2h");
                File.WriteAllText(h2hPath, h2h);
                MessageBox.Show(this, h2hPath, Title);
                ReadKeys();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void ShowError(Exception ex)
        {
            AppLog.TraceException(ex);
            MessageBox.Show(this, WpfUtil.GetExceptionText(ex, true), Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ShowRtuError(rtu_win.RtuErr err)
        {
            // Shows both the name and the number of the RtuErr value after a localized prefix, and
            // logs the same line.
            string msg = String.Format("{0}: {1} ({2})", langDic.LocalizeStr("License manager error"), err, (int)err);
            AppLog.WriteLine(msg);
            MessageBox.Show(this, msg, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
