using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriteRo;
using Xunit;

// The WinForms tests share one display and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the drive's stand-in (stubs/drive.py) on a path of its own, and stops it.
sealed class Drive : IDisposable
{
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ttyBriteRo" + Guid.NewGuid().ToString("N"));
    readonly Process m_proc;

    public Drive(string strArgs)
    {
        string strDir = AppDomain.CurrentDomain.BaseDirectory;
        string strScript;
        while (!File.Exists(strScript = System.IO.Path.Combine(strDir, "stubs", "drive.py")))
            strDir = Directory.GetParent(strDir).FullName;
        m_proc = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" {2}",
            strScript, Path, strArgs))
            { UseShellExecute = false, RedirectStandardOutput = true });
        m_proc.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        m_proc.Kill();
        m_proc.WaitForExit();
        File.Delete(Path);
    }
}

// A main window and the drive's stand-in; a WinForms timer on the test's thread answers the
// dialogs that the window's buttons open: it accepts the settings dialog and the first row that
// FormComSelect lists (keeping that row), or cancels that dialog when bCancel is set, and closes
// message boxes (keeping their texts).
sealed class Rig : IDisposable
{
    public readonly Drive Drive;
    public readonly FormMain Main = new FormMain();
    public readonly List<string> Messages = new List<string>();
    public string[] Row;
    public bool bCancel;
    readonly Timer m_timer = new Timer { Interval = 50 };

    public Rig(string strDriveArgs = "")
    {
        Drive = new Drive(strDriveArgs);
        Main.Show();
        m_timer.Tick += Answer;
        m_timer.Start();
    }

    public Control this[string strName]
    {
        get { return Main.Controls[strName]; }
    }

    public void Click(string strButton)
    {
        ((Button)this[strButton]).PerformClick();
    }

    // Chooses the device type and connects, with the stand-in's path in the settings.
    public void Connect(int nDevSelect = 1)
    {
        ((ComboBox)this["comboBoxDev"]).SelectedIndex = nDevSelect;
        Main.SaveDataCs.g_strComPort_S = Drive.Path;
        Click("buttonConnect");
    }

    void Answer(object sender, EventArgs e)
    {
        m_timer.Stop();
        Form frm = Application.OpenForms.Cast<Form>().Last();
        ListView list = frm.Controls.OfType<ListView>().FirstOrDefault();
        if (frm.GetType().Name == "MessageBoxForm")
        {
            Messages.Add((string)frm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm));
            frm.Close();
        }
        else if (frm is FormComSetting || frm is FormComSelect && list.Items.Count > 0)
        {
            if (list != null)
                Row = list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
            ((Button)(bCancel && list != null ? frm.CancelButton : frm.AcceptButton)).PerformClick();
        }
        m_timer.Start();
    }

    public void Dispose()
    {
        m_timer.Dispose();
        Main.Bsl.Close();
        Main.Dispose();
        Drive.Dispose();
    }
}
