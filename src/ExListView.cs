/*
 * A ListView that turns on double buffering when constructed, to reduce redraw flicker.
 */
using System.Windows.Forms;

public class ExListView:ListView
{
    public ExListView()
    {
        this.DoubleBuffered = true;
    }
}
