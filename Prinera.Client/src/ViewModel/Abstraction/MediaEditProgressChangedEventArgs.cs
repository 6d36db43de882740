/*
 * Event data carrying an integer edit percentage, set through the constructor and writable
 * afterwards.
 */
using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    public class MediaEditProgressChangedEventArgs : EventArgs
    {
        public MediaEditProgressChangedEventArgs(int editPercentage)
        {
            EditPercentage = editPercentage;
        }
        public int EditPercentage { get; set; }
    }
}
