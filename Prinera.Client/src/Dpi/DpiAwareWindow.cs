/*
 * Window base class that passes itself to a WindowHandler once its native window handle exists,
 * and closes that handler after the window itself has closed; the handler is created in the
 * constructor.
 */
using System;
using System.Windows;
using Prinera.Client.Dpi;
using Prinera.Utilities.UI;

namespace Prinera.Client.Dpi
{
  public class DpiAwareWindow : Window
  {
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      WindowHandler.Initialize(this, null);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      this.WindowHandler.Close();
    }

    public WindowHandler WindowHandler { get; protected set; }

    public DpiAwareWindow()
    {
      WindowHandler = new WindowHandler();
    }
  }
}
