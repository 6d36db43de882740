/*
 * Bindable trim selection whose lengths update as a chain: setting Start or End recomputes
 * SelectionLength as End minus Start, which in turn sets UnSelectedLength to the floor of Total
 * minus the selection. Example: Total 60.7, Start 10 and End 25.2 give 15.2 and floor(45.5) = 45.
 */
using System;
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.ViewModel.Edit
{
    public class TrimChopSelectionViewModel : ViewModelBase
    {
        private double _start;
        private double _end;
        private double _total;
        private double _selectionLength;
        private double _unSelectedLength;
 
        public double Start
        {
            get {return _start;}
            set
            {
                _start = value;
                FirePropertyChangedEvent("Start");

                // There is no range check, so an End below Start yields a negative selection
                // length.
                SelectionLength = _end - _start;
            }
        }

        public double End
        {
            get { return _end; }
            set
            {
                _end = value;
                FirePropertyChangedEvent("End");

                SelectionLength = _end - _start;
            }
        }

        public double Total
        {
            get
            {
                return _total;
            }
            set
            {
                // Setting Total does not recompute UnSelectedLength, so Total has to be set before
                // Start or End for the derived value to use it.
                _total = value;
                FirePropertyChangedEvent("Total");
            }
        }

        public double SelectionLength
        {
            get
            {
                return _selectionLength;
            }
            set
            {
                _selectionLength = value;
                FirePropertyChangedEvent("SelectionLength");

                UnSelectedLength = Math.Floor(Total - _selectionLength); // we dont want to allow anything above this value
            }
        }

        public double UnSelectedLength
        {
            get
            {
                return _unSelectedLength;
            }
            set
            {
                _unSelectedLength = value;
                FirePropertyChangedEvent("UnSelectedLength");
            }
        }

    }
}
