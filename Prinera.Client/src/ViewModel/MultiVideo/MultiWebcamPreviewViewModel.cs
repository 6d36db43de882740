/*
 * Keeps an observable list of preview controls, one per camera, for a view to show. Add, remove
 * and clear edit that list in place, and a bound view is told through collection-change events.
 * Replacing Cameras itself raises a property-change notification.
 */
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Prinera.Client.ViewModel.MultiVideo
{
    public class MultiWebcamPreviewViewModel : ViewModelBase
    {
        private ObservableCollection<Control> _cameras;

        public MultiWebcamPreviewViewModel()
        {
            Cameras = new ObservableCollection<Control>();
        }

        public ObservableCollection<Control> Cameras
        {
            get { return _cameras; }
            set
            {
                _cameras = value;
                FirePropertyChangedEvent("Cameras");
            }
        }

        public void AddCamera(Control camera)
        {
            Cameras.Add(camera);
        }

        public void RemoveCamera(Control camera)
        {
            // Matches by reference. A control that is not in the list is simply ignored.
            Cameras.Remove(camera);
        }

        public void Clear()
        {
            Cameras.Clear();
        }
    }
}
