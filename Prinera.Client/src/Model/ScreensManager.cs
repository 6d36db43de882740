/*
 * Describes one display for selection: its number and name. Setters store the value and raise a
 * change notification through ModelObject. ToString returns the name, which is null until it is
 * set, so controls that render items with ToString show that name.
 */
using Prinera.Client.ViewModel.Base;
using System.Reflection;

namespace Prinera.Client.Model
{
    public class ScreensManager : ModelObject
    {
        public ScreensManager() { }

        private int _screenNumber;
        public int ScreenNumber
        {
            get { return _screenNumber; }
            set 
            {
                _screenNumber = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        
        private string _screenName;
        public string ScreenName
        {
            get { return _screenName; }
            set 
            {
                _screenName = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public override string ToString()
        {
            return _screenName;
        }
    }
}
