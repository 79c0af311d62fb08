/*
 * A dashboard control that exposes six bubbling routed events. Each event is raised by a button
 * click or hyperlink handler, or by a matching protected On method. Because the events bubble, an
 * ancestor can handle them without a reference to the control. The event arguments carry no data
 * beyond the routed event itself. The constructor sets DataContext to the control itself, so its
 * XAML bindings resolve against its own members.
 */
using MelsaRa.Defrag.Launcher.WinApp.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace MelsaRa.Defrag.Launcher.WinApp.UIElements.Controls
{
	public partial class DashboardInfoControl : UserControl
	{
		/// <summary>
		/// The event is registered once per type. Handlers can subscribe through the AddBackupClick
		/// wrapper or attach to AddBackupClickEvent on an ancestor.
		/// </summary>
		public static readonly RoutedEvent AddBackupClickEvent = EventManager.RegisterRoutedEvent("AddBackupClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardInfoControl));
		/// <summary>
		/// The add and remove accessors forward to the element's routed handler store, so normal C#
		/// event syntax works.
		/// </summary>
		public event RoutedEventHandler AddBackupClick
		{
			add { AddHandler(AddBackupClickEvent, value); }
			remove { RemoveHandler(AddBackupClickEvent, value); }
		}
		private void RaiseAddBackupClickEvent()
		{
			// RaiseEvent sets Source to this control, so handlers can tell events apart only by
			// RoutedEvent or sender.
			RoutedEventArgs newEventArgs = new RoutedEventArgs(DashboardInfoControl.AddBackupClickEvent);
			RaiseEvent(newEventArgs);
		}
		/// <summary>
		/// This is protected so derived controls can raise the event without a button click.
		/// </summary>
		protected void OnAddBackupClick()
		{
			RaiseAddBackupClickEvent();
		}
		/// <summary>
		/// The button click is not marked handled, and the new AddBackupClick event starts bubbling
		/// from this control.
		/// </summary>
		private void BackupButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseAddBackupClickEvent();
		}

		/// <summary>
		/// Same pattern as AddBackupClickEvent, for the custom backup button.
		/// </summary>
		public static readonly RoutedEvent AddCustomBackupClickEvent = EventManager.RegisterRoutedEvent("AddCustomBackupClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardInfoControl));
		public event RoutedEventHandler AddCustomBackupClick
		{
			add { AddHandler(AddCustomBackupClickEvent, value); }
			remove { RemoveHandler(AddCustomBackupClickEvent, value); }
		}
		private void RaiseAddCustomBackupClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(DashboardInfoControl.AddCustomBackupClickEvent);
			RaiseEvent(newEventArgs);
		}
		protected void OnAddCustomBackupClick()
		{
			RaiseAddCustomBackupClickEvent();
		}
		private void CustomBackupButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseAddCustomBackupClickEvent();
		}

		/// <summary>
		/// Same pattern, for the restore button.
		/// </summary>
		public static readonly RoutedEvent AddRestoreClickEvent = EventManager.RegisterRoutedEvent("AddRestoreClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardInfoControl));
		public event RoutedEventHandler AddRestoreClick
		{
			add { AddHandler(AddRestoreClickEvent, value); }
			remove { RemoveHandler(AddRestoreClickEvent, value); }
		}
		private void RaiseAddRestoreClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(DashboardInfoControl.AddRestoreClickEvent);
			RaiseEvent(newEventArgs);
		}
		protected void OnAddRestoreClick()
		{
			RaiseAddRestoreClickEvent();
		}
		private void RestoreButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseAddRestoreClickEvent();
		}

		/// <summary>
		/// Same pattern, but raised from a hyperlink navigation instead of a button.
		/// </summary>
		public static readonly RoutedEvent AddScheduleBackupClickEvent = EventManager.RegisterRoutedEvent("AddScheduleBackupClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardInfoControl));
		public event RoutedEventHandler AddScheduleBackupClick
		{
			add { AddHandler(AddScheduleBackupClickEvent, value); }
			remove { RemoveHandler(AddScheduleBackupClickEvent, value); }
		}
		private void RaiseAddScheduleBackupClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(DashboardInfoControl.AddScheduleBackupClickEvent);
			RaiseEvent(newEventArgs);
		}
		protected void OnAddScheduleBackupClick()
		{
			RaiseAddScheduleBackupClickEvent();
		}
		/// <summary>
		/// The event is raised whatever navigation URI the hyperlink carries, and the navigate
		/// event is not marked handled.
		/// </summary>
		private void DashboardInfoControl_ChangeSchedule_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			RaiseAddScheduleBackupClickEvent();
		}

		/// <summary>
		/// Same pattern, for the media backup button.
		/// </summary>
		public static readonly RoutedEvent AddMediaBackupClickEvent = EventManager.RegisterRoutedEvent("AddMediaBackupClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardInfoControl));
		public event RoutedEventHandler AddMediaBackupClick
		{
			add { AddHandler(AddMediaBackupClickEvent, value); }
			remove { RemoveHandler(AddMediaBackupClickEvent, value); }
		}
		private void RaiseAddMediaBackupClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(DashboardInfoControl.AddMediaBackupClickEvent);
			RaiseEvent(newEventArgs);
		}
		protected void OnAddMediaBackupClick()
		{
			RaiseAddMediaBackupClickEvent();
		}
		private void MediaBackupButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseAddMediaBackupClickEvent();
		}

		/// <summary>
		/// Same pattern, for the target button.
		/// </summary>
		public static readonly RoutedEvent AddTargetClickEvent = EventManager.RegisterRoutedEvent("AddTargetClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardInfoControl));
		public event RoutedEventHandler AddTargetClick
		{
			add { AddHandler(AddTargetClickEvent, value); }
			remove { RemoveHandler(AddTargetClickEvent, value); }
		}
		private void RaiseAddTargetClickEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(DashboardInfoControl.AddTargetClickEvent);
			RaiseEvent(newEventArgs);
		}
		protected void OnAddTargetClick()
		{
			RaiseAddTargetClickEvent();
		}
		private void TargetButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseAddTargetClickEvent();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public DashboardInfoControl()
		{
			InitializeComponent();
			// A parent that sets DataContext on this instance replaces the self-reference, and
			// bindings inside the control then resolve against that other object.
			DataContext = this;
		}
	}
}
