/*
 * Holds bindable state for a progress window: a title fixed at construction, a description, an
 * indeterminate flag, minimum, maximum and current values, and whether cancelling is offered. Each
 * setter raises PropertyChanged only when the value actually changes. Cancelling and closing are
 * both reported only through events, OnCancel and OnCloseWindow, so the code that owns the window
 * decides what either one does.
 */
using System;
using System.Windows.Input;

namespace SharedLibrary.Product.UI.ViewModels
{
	public class ProgressWindowVm : ViewModelBase
	{

		public ProgressWindowVm(String title)
		{
			Title = title;
		}

		public String Title { get; private set; }

		public event EventHandler OnCloseWindow;

		#region Description (string property)
		private String _description;
		public String Description
		{
			get { return _description; }
			set
			{
				if (_description == value)
					return;
				_description = value;
				OnPropertyChanged("Description");
			}
		}
		#endregion

		#region IsIndeterminate (bool property)
		public Boolean IsIndeterminate
		{
			get { return _isIndeterminate; }
			set
			{
				if (_isIndeterminate == value)
					return;
				_isIndeterminate = value;
				OnPropertyChanged("IsIndeterminate");
			}
		}
		private Boolean _isIndeterminate;
		#endregion

		#region MinimumValue (int property)
		public Int32 MinimumValue
		{
			get { return _minimumValue; }
			set
			{
				if (_minimumValue == value)
					return;
				_minimumValue = value;
				OnPropertyChanged("MinimumValue");
			}
		}
		private Int32 _minimumValue;
		#endregion

		#region MaximumValue (int property)
		/// <summary>
		/// No range is enforced, so CurrentValue may lie outside MinimumValue and MaximumValue.
		/// </summary>
		public Int32 MaximumValue
		{
			get { return _maximumValue; }
			set
			{
				if (_maximumValue == value)
					return;
				_maximumValue = value;
				OnPropertyChanged("MaximumValue");
			}
		}
		private Int32 _maximumValue;
		#endregion

		#region CurrentValue (int property)
		public Int32 CurrentValue
		{
			get { return _currentValue; }
			set
			{
				if (_currentValue == value)
					return;
				_currentValue = value;
				OnPropertyChanged("CurrentValue");
			}
		}
		private Int32 _currentValue;
		#endregion

		#region CanCancel (bool property)
		public Boolean CanCancel
		{
			get { return _canCancel; }
			set
			{
				if (_canCancel == value)
					return;
				_canCancel = value;
				OnPropertyChanged("CanCancel");
			}
		}
		private Boolean _canCancel;
		#endregion

		public event EventHandler OnCancel;

		/// <summary>
		/// CanCancel is not checked here, so the command raises OnCancel whenever it is invoked,
		/// and it does not close the window itself.
		/// </summary>
		private void Cancel()
		{
			if (OnCancel != null)
				OnCancel(this, new EventArgs());
		}

		private ICommand _cancelCommand;
		public ICommand CancelCommand
		{
			get
			{
				return _cancelCommand ??
				       (_cancelCommand =
				        new RelayCommand(Cancel));
			}
		}

		/// <summary>
		/// The owner calls this when the work finishes, and the view listens to OnCloseWindow.
		/// </summary>
		public void CloseWindow()
		{
			if(OnCloseWindow != null)
				OnCloseWindow(this, new EventArgs());
		}
	}
}
