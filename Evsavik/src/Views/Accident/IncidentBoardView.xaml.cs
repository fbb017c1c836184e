/*
 * Runs the incident dashboard, which has three category tabs and a list of incident items. A tab
 * click is ignored when its button is already white. Otherwise RefreshColors makes that button
 * white, greys the other two and sets CurrentTab, and then the click handler asks the view model
 * to reload that category. Tapping an item opens a page chosen by its category, and for incident
 * accidents also by its status colour. The edit and admission pages receive the view model's
 * RefreshIncidents, so they can reload the list later. The three pop-over controls share the same
 * view model.
 */
using Evsavik.Common.Enum;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Accident;
using System;
using Xamarin.Forms;

namespace Evsavik.Views.Accident
{
	public partial class IncidentBoardView
	{
		private readonly IncidentBoardViewModel _incidentBoardViewModel; 
		public IncidentBoardView()
		{
			InitializeComponent();
			_incidentBoardViewModel = new IncidentBoardViewModel(Navigation);
			BindingContext = _incidentBoardViewModel;
			NavigationPage.SetHasBackButton(this, false);
			// The first tab shown is the incident-accident category.
			_incidentBoardViewModel.CurrentTab = IncidentDashboardEnum.IncidentAccident;
			SetBindingContext();
		}

		private void SetBindingContext()
		{
			HouseholdPopOverControl.BindingContext = _incidentBoardViewModel;
			VillagePopOverControl.BindingContext = _incidentBoardViewModel;
			UsersPopOverControl.BindingContext = _incidentBoardViewModel;
			HouseholdPopOverControl.IncidentBoardViewModel = _incidentBoardViewModel;
			VillagePopOverControl.IncidentBoardViewModel = _incidentBoardViewModel;
			UsersPopOverControl.IncidentBoardViewModel = _incidentBoardViewModel;
		}

		private void OnIncidentFormsClicked(object sender, EventArgs e)
		{
			try
			{
				// If sender is not a Button, the cast throws and the catch below logs the error.
				// The null check matters only when sender itself is null.
				var button = (Button)sender;
				if (button != null)
				{
					// A white background marks the selected tab, so clicking the Incident button
					// while it is already selected returns without reloading.
					if (button.BackgroundColor == Color.White)
					{
						return;
					}
					RefreshColors(button);
					_incidentBoardViewModel.RefreshIncidents(IncidentDashboardEnum.IncidentAccident);
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void OnAdmissionFormClicked(object sender, EventArgs e)
		{
			try
			{
				var button = (Button)sender;
				if (button != null)
				{
					if (button.BackgroundColor == Color.White)
					{
						return;
					}
					RefreshColors(button);
					_incidentBoardViewModel.RefreshIncidents(IncidentDashboardEnum.AdmissionToHospital);
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void SeriousFormClicked(object sender, EventArgs e)
		{
			try
			{
				var button = (Button)sender;
				if (button != null)
				{
					if (button.BackgroundColor == Color.White)
					{
						return;
					}
					RefreshColors(button);
					_incidentBoardViewModel.RefreshIncidents(IncidentDashboardEnum.SeriousIncidents);
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// Chooses the branch by the button's Text. Any text other than "Incident", "Hospital" or
		/// "Serious" leaves the colours and CurrentTab unchanged, yet the calling handler still
		/// reloads its category.
		/// </summary>
		private void RefreshColors(Button selectedButton)
		{
			try
			{
				if (selectedButton.Text == "Incident")
				{
					IncidentBtn.BackgroundColor = Color.White;
					AdmissionBtn.BackgroundColor = Color.FromHex("#edf1f2");
					SeriousBtn.BackgroundColor = Color.FromHex("#edf1f2");
					_incidentBoardViewModel.CurrentTab = IncidentDashboardEnum.IncidentAccident;
				}
				else if (selectedButton.Text == "Hospital")
				{
					AdmissionBtn.BackgroundColor = Color.White;
					IncidentBtn.BackgroundColor = Color.FromHex("#edf1f2");
					SeriousBtn.BackgroundColor = Color.FromHex("#edf1f2");
					_incidentBoardViewModel.CurrentTab = IncidentDashboardEnum.AdmissionToHospital;
				}
				else if (selectedButton.Text == "Serious")
				{
					SeriousBtn.BackgroundColor = Color.White;
					IncidentBtn.BackgroundColor = Color.FromHex("#edf1f2");
					AdmissionBtn.BackgroundColor = Color.FromHex("#edf1f2");
					_incidentBoardViewModel.CurrentTab = IncidentDashboardEnum.SeriousIncidents;
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// The sender is the item's Grid, and the item model is its BindingContext. A null context
		/// does nothing.
		/// </summary>
		private async void OnItemnSelected(object sender, EventArgs e)
		{
			try
			{
				var grid = (Grid)sender;
				var model = (IncidentModel)grid.BindingContext;
				if (model != null)
				{
					if (model.IncidentDashboardEnum == IncidentDashboardEnum.IncidentAccident)
					{
						// A green status opens ViewIncidentFormView with no refresh callback. Any
						// other colour opens the edit page, which invokes the callback when it
						// disappears.
						if (model.StatusColor == Color.Green)
						{
							await Helper.NavigateToAsync(new ViewIncidentFormView(model), Navigation);
						}
						else
						{
							// The method group binds to this page's view model instance, so a
							// later call reloads this board's list.
							Action<IncidentDashboardEnum> refreshAction = _incidentBoardViewModel.RefreshIncidents;
							await Helper.NavigateToAsync(new EditIncidentReportView(model, refreshAction), Navigation);
						}
					}
					else if (model.IncidentDashboardEnum == IncidentDashboardEnum.AdmissionToHospital)
					{
						Action<IncidentDashboardEnum> refreshAction = _incidentBoardViewModel.RefreshIncidents;
						await Helper.NavigateToAsync(new AdmissionToHospitalView(model, refreshAction), Navigation);
					}
					else if (model.IncidentDashboardEnum == IncidentDashboardEnum.SeriousIncidents)
					{
						// The serious-incident page gets no callback, so returning from it does
						// not reload the list through this path.
						await Helper.NavigateToAsync(new SeriousIncidentFormsView(model), Navigation);
					}
				}
			}
			catch (Exception exception)
			{
				// Because awaited navigation sits inside the try, any navigation failure in this
				// async void handler is logged here instead of escaping.
				LoggingManager.Error(exception);
			}
		}
	}
}
