using System.Windows.Forms;
/// <summary>
/// Thin wrappers over MessageBox.Show; each returns the button the user pressed.
/// </summary>
internal class FormDialog
{
    /// <summary>
    /// 是否要进行操作
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    internal static DialogResult ShowQuestionInfo(string msg)
    {
        // Only this dialog offers Cancel, so callers must check for DialogResult.OK before acting.
        return MessageBox.Show(msg, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
    }
    /// <summary>
    /// 信息对话框
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    internal static DialogResult ShowInfo(string msg)
    {
        return MessageBox.Show(msg, "信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }
    /// <summary>
    /// 警告对话框
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    internal static DialogResult ShowWarning(string msg)
    {
        return MessageBox.Show(msg, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
    /// <summary>
    /// 错误对话框
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    internal static DialogResult ShowError(string msg)
    {
        return MessageBox.Show(msg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
