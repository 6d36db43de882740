/*
 * Hosts the record tab. The container injects the record tab view model as its DataContext, and
 * the getter casts it back, which throws if the DataContext holds another type.
 */
using System.Windows;
using System.Windows.Controls;

using Prinera.Client.ViewModel.Abstraction;

using Microsoft.Practices.Unity;
using Prinera.Client.ViewModel.Base;
using Prinera.Contracts;

namespace Prinera.Client.Views.LaunchView
{
    [NavigationTargetView((int)ViewNavigationId.RecordTabView, 0)]
    public partial class RecordTabUserControl : UserControl
    {

        public RecordTabUserControl()
        {
            InitializeComponent();
        }

        [Dependency]
        public IRecordTabViewModel TabViewModel
        {
            get
            {
                return (IRecordTabViewModel)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
