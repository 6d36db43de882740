/*
 * Wraps camContainer, exposing its window handle, caption and caption visibility, and keeps this
 * control's width equal to its height times an aspect ratio, 1.33 unless set.
 */
using System;
using System.Windows.Controls;

namespace Prinera.WebcamController
{
  public partial class WebcamWrapper : UserControl
  {
    public WebcamWrapper()
    {
      InitializeComponent();

      SizeChanged += ( sender, args ) =>
      {
        Width = ActualHeight * _aspectRatio;
      };
    }

    public IntPtr CameraHandle
    {
      get { return camContainer.Handle; }
    }

    public string Caption
    {
      get { return camContainer.Caption; }
      set { camContainer.Caption = value; }
    }

    public bool ShowCaption
    {
      get { return camContainer.ShowCaption; }
      set { camContainer.ShowCaption = value; }
    }

    public double AspectRatio
    {
      set
      {
        _aspectRatio = value;
        // Applied at once so a new ratio takes effect before the next size change; height 300 at
        // 1.33 gives width 399.
        Width = ActualHeight * value;
      }
    }

    private double _aspectRatio = 1.33;
  }
}
