/*
 * Checks that each FormDialog helper returns the pressed button and shows its expected caption,
 * and that ExListView draws double-buffered. PressLater starts a timer before the blocking dialog
 * call, and the dialog's own message loop then fires it.
 */
using System.Windows.Forms;
using Xunit;

public class DialogTests
{
    public static string Caption;

    /// <summary>
    /// Presses the button of the next dialog from a timer started before the call that shows it.
    /// </summary>
    internal static void PressLater(DialogResult button)
    {
        // Cleared so that an assertion cannot pass on a caption left by an earlier dialog.
        Caption = null;
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // Until the dialog opens no form exists, so the timer keeps ticking.
            if (Application.OpenForms.Count == 0)
                return;
            timer.Stop();
            Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
            Caption = dialog.Text;
            // Setting DialogResult on a modal form closes it and makes the show call return that
            // value.
            dialog.DialogResult = button;
        };
        timer.Start();
    }

    [Fact]
    public void EachDialogReturnsTheButtonPressed()
    {
        PressLater(DialogResult.Cancel);
        Assert.Equal(DialogResult.Cancel, FormDialog.ShowQuestionInfo("Delete?"));
        Assert.Equal("提示", Caption);
        PressLater(DialogResult.OK);
        Assert.Equal(DialogResult.OK, FormDialog.ShowQuestionInfo("Delete?"));
        PressLater(DialogResult.OK);
        Assert.Equal(DialogResult.OK, FormDialog.ShowInfo("Done"));
        Assert.Equal("信息", Caption);
        PressLater(DialogResult.OK);
        Assert.Equal(DialogResult.OK, FormDialog.ShowWarning("Careful"));
        Assert.Equal("警告", Caption);
        PressLater(DialogResult.OK);
        Assert.Equal(DialogResult.OK, FormDialog.ShowError("Failed"));
        Assert.Equal("错误", Caption);
    }

    class ProbeListView : ExListView
    {
        /// <summary>
        /// Exposes the protected DoubleBuffered flag to the test.
        /// </summary>
        public bool Buffered { get { return DoubleBuffered; } }
    }

    [Fact]
    public void ExListViewDrawsDoubleBuffered()
    {
        using (var list = new ProbeListView())
            Assert.True(list.Buffered);
    }
}
