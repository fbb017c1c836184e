/*
 * Reacts when a risk impact row is picked in a list. It first checks the shared required-actions
 * view model to see whether the mandatory values are entered. If so, every impact description is
 * reset to grey, the picked one is stored as the selected description, and it is recoloured from
 * the entry of the currently selected likelihood that has the same impact id. If not, the user is
 * told to fill the mandatory fields and the pick is undone. Any exception is logged rather than
 * thrown to the UI.
 */
using System;
using System.Linq;
using Evsavik;
using Evsavik.Dtos.Audits.RiskDtos;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class RiskmatrixControl : ContentView
    {
        public RiskmatrixControl()
        {
            InitializeComponent();
        }

        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The as cast gives null when the item is not a RiskLevelImpactDescription, and
                // also when the event comes from clearing the selection, so those cases skip
                // straight to the platform check.
                var selectedItem = ((ListView)sender).SelectedItem as RiskLevelImpactDescription;
                if (selectedItem != null)
                {
                    if (ApplicationContext.RequiredActionsViewModel.IsRequiredValuesEntered())
                    {
                        //Reset previously selected impact
                        try
                        {
                            // The reset runs before the new colour is set, so only the picked row
                            // keeps a colour. If the filters DTO is null the chain does nothing; a
                            // null inner list throws, and the catch below logs it so selection
                            // still proceeds.
                            ApplicationContext.RequiredActionsViewModel?._actionPlanViewFiltersDto?.RiskLevelDescriptors.ForEach(x =>
                                x.RiskLevelImpactDescriptions?.ForEach(y => y.Color = "#D3D3D3"));
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }

                        ApplicationContext.RequiredActionsViewModel.SelectedriskDescription = selectedItem;
                        if (ApplicationContext.RequiredActionsViewModel.SelectedLikelyhood != null)
                        {
                            // If the picked item has RiskLevelImpactId 3, the likelihood entry
                            // with id 3 supplies the colour. With no match, or no likelihood
                            // chosen yet, the item keeps the grey set above.
                            var color = ApplicationContext.RequiredActionsViewModel.SelectedLikelyhood.RiskLevelImpactLikelihoods.FirstOrDefault(x => x.RiskLevelImpactId == selectedItem.RiskLevelImpactId);
                            if (color != null)
                            {
                                selectedItem.Color = color.Color ?? "#D3D3D3";
                            }
                        }
                    }
                    else
                    {
                        await Helper.InformUser("Please fill all mandatory fields.");
                        ((ListView)sender).SelectedItem = null;
                        // Returning here skips the platform check below, because the selection was
                        // already cleared just above.
                        return;
                    }
                }

                // Outside iOS the selection is cleared after handling, so tapping the same row
                // again raises the event again.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    ((ListView)sender).SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
