/*
 * Checks that the program's entry point shows a FormMain carrying its main controls.
 */
using System.Reflection;
using System.Windows.Forms;
using BriteRo;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainRunsTheMainWindowWithItsControls()
    {
        Form shown = null;
        int nFound = 0;
        string[] strNames = { "comboBoxDev", "buttonConnect", "buttonRead", "buttonWrite", "dataGridView1", "textBoxMotor" };
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // The timer polls every 100 ms until the window is open. Find with false counts only
            // direct children. Closing the window lets the invoked Main return to the asserts.
            if (Application.OpenForms.Count == 0) return;
            timer.Stop();
            shown = Application.OpenForms[0];
            foreach (string strName in strNames)
                nFound += shown.Controls.Find(strName, false).Length;
            shown.Close();
        };
        timer.Start();
        typeof(FormMain).Assembly.GetType("BriteRo.Program")
            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

        Assert.IsType<FormMain>(shown);
        Assert.Equal(strNames.Length, nFound);
    }
}
