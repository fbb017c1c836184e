using System;
using System.Linq;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Evsavik.ViewModel.HomeVisit;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    /// <summary>
    /// Partial Class
    /// RelatedKloePopOverControl
    /// </summary> 
    public partial class RelatedKloePopOverControl
    {
        bool _isKloeSelected = false;
        bool _isSectionSelected = false;
        /// <summary>
        /// The tap handlers check these view models in a fixed order and act only on the first one
        /// that is set. OnKloeSelected checks create, then tabbed, then required, then edit. If
        /// more than one is assigned, only the earliest in that order receives the selection.
        /// </summary>
        public ActionsTabbedViewModel ActionTabbedViewModel { get; set; }
        public CreateNewActionViewModel CreateNewActionViewModel { get; set; }
        public RequiredActionsViewModel RequiredActionsViewModel { get; set; }

        /// <summary>
        /// Edit Action ViewModel - to deal with KLOE Poup.
        /// </summary>
        EditActionViewModel _editActionViewModel;
        /// <summary>
        /// Unlike the three view model properties above, this setter raises a property change
        /// notice, so XAML bindings that read EditActionViewModel refresh when it is replaced.
        /// </summary>
        public EditActionViewModel EditActionViewModel
        {
            get
            {
                return _editActionViewModel;
            }
            set
            {
                _editActionViewModel = value;
                OnPropertyChanged(nameof(EditActionViewModel));
            }
        }

        /// <summary>
        /// Set Background Color and Height for the Popup.
        /// Set Transparent Color if the Device Platform is iOS.
        /// </summary>
        public RelatedKloePopOverControl()
        {
            InitializeComponent();
            // The popup is painted black at 0.4 alpha, so the page behind it shows through,
            // dimmed.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            // The overlay is sized from the stored screen size, with 10 units more height than the
            // recorded screen height.
            HeightRequest = ApplicationContext.ScreenHeight + 10f;
            WidthRequest = ApplicationContext.ScreenWidth;
            // Only on iOS is the search bar background cleared, so the dimmed overlay shows
            // through it.
            if (Device.RuntimePlatform == Device.iOS)
            {
                KloeSearch.BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Add or remove "kloe" in list of "SelectedKloes".
        /// Based on selection of "KLOE" for an Action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKloeSelected(object sender, EventArgs e)
        {
            // Any exception here is logged and swallowed, so a failed tap leaves the popup open.
            // For example, a sender that is not a StackLayout raises an InvalidCastException that
            // ends up in the log.
            try
            {
                // The pattern matches only a non-null AuditKLOE, so tapping a row bound to any
                // other object does nothing.
                if (((StackLayout)sender).BindingContext is AuditKLOE kloes)
                {
                    {
                        // The current tick state decides the direction of the toggle. An unticked
                        // item is ticked and added to the active view model's SelectedKloes, and a
                        // ticked item is unticked and removed.
                        if (!kloes.TickMarkVisibility)
                        {
                            // An untick takes the same priority chain as a tick, so the item is
                            // removed from whichever list it would have been added to.
                            if (CreateNewActionViewModel != null)
                            {
                                if (kloes != null) 
                                { 
                                    kloes.TickMarkVisibility = true;
                                    CreateNewActionViewModel.SelectedKloes.Add(kloes);
                                    kloes.TickMarkVisibility = true;
                                }
                            }
                            else if (ActionTabbedViewModel != null)
                            {
                                if (kloes != null)
                                {
                                    kloes.TickMarkVisibility = true;
                                    ActionTabbedViewModel.SelectedKloes.Add(kloes);
                                    kloes.TickMarkVisibility = true;
                                }
                            }
                            else if (RequiredActionsViewModel != null)
                            {
                                if (kloes != null)
                                {
                                    kloes.TickMarkVisibility = true;
                                    RequiredActionsViewModel.SelectedKloes.Add(kloes);
                                    kloes.TickMarkVisibility = true;
                                }
                            }
                            else if (EditActionViewModel != null)
                            {
                                kloes.TickMarkVisibility = true;
                                EditActionViewModel.SelectedKloes.Add(kloes);
                                kloes.TickMarkVisibility = true;
                            }
                        }
                        else
                        {
                            // Removal goes through the same view model that the add branch would
                            // pick, so the list and the tick mark stay paired for a single active
                            // view model.
                            if (CreateNewActionViewModel != null)
                            {
                                if (kloes != null)
                                {
                                    kloes.TickMarkVisibility = false;
                                    CreateNewActionViewModel.SelectedKloes.Remove(kloes);
                                    kloes.TickMarkVisibility = false;
                                }
                            }
                            else if (ActionTabbedViewModel != null)
                            {
                                if (kloes != null)
                                {
                                    kloes.TickMarkVisibility = false;
                                    ActionTabbedViewModel.SelectedKloes.Remove(kloes);
                                    kloes.TickMarkVisibility = false;
                                }
                            }
                            else if (RequiredActionsViewModel != null)
                            {
                                if (kloes != null)
                                {
                                    kloes.TickMarkVisibility = false;
                                    RequiredActionsViewModel.SelectedKloes.Remove(kloes);
                                    kloes.TickMarkVisibility = false;
                                }
                            }
                            else if (EditActionViewModel != null)
                            {
                                kloes.TickMarkVisibility = false;
                                var index = EditActionViewModel.SelectedKloes.IndexOf(kloes);
                                EditActionViewModel.SelectedKloes.Remove(kloes);
                                kloes.TickMarkVisibility = false;
                            }
                        }

                        // IsKloeSelected is copied from the tick mark after every branch. If no
                        // view model is set, the tick mark is unchanged and this line only
                        // re-syncs the flag with it.
                        kloes.IsKloeSelected = kloes.TickMarkVisibility;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Add or remove "kloe" in list of "SelectedKloes".
        /// Based on selection of "Section" for an Action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSectionSelected(object sender, EventArgs e)
        {
            // Exceptions are logged and not rethrown, as in OnKloeSelected.
            try
            {
                // The cast is not guarded, so a sender of another type goes straight to the catch
                // block.
                var stackLayout = (StackLayout)sender;
                // Only one of the required and edit branches runs. The create and tabbed handling
                // further down runs in the same call whichever of them ran.
                if (RequiredActionsViewModel != null)
                {
                    {
                        // The section behaves as a collection of kloe items that expose
                        // TickMarkVisibility and KLOEname, and it is enumerated and counted
                        // directly.
                        if (stackLayout.BindingContext is Models.HomeVisit.SectionKloesModel selectedSection)
                        {
                            var SelectedkloeCount  = selectedSection.Where(x => x.TickMarkVisibility)?.ToList()?.Count;
                            var checkAllkloes = selectedSection.Count;

                            // A section counts as fully ticked only when every item is ticked.
                            // With 3 items of which 3 are ticked, all are cleared. With 2 of 3
                            // ticked, all are ticked. An empty section has 0 equal to 0, so it
                            // takes the clear path and changes nothing.
                            if(SelectedkloeCount == checkAllkloes)
                            {           
                                selectedSection.ForEach(x => x.TickMarkVisibility = false);
                            }
                            else
                            { 
                                selectedSection.ForEach(x => x.TickMarkVisibility = true);
                            }    
                            // After the toggle, the view model's list is brought in line with the
                            // tick marks. Presence is tested by KLOEname, so an item whose name is
                            // already in the list is not added a second time.
                            foreach (var kloes in selectedSection)
                            {
                                // Only TickMarkVisibility is changed in this branch;
                                // IsKloeSelected is left as it was before the tap.
                                if (kloes.TickMarkVisibility)
                                {
                                    if (!RequiredActionsViewModel.SelectedKloes.Any(x => x.KLOEname == kloes.KLOEname))
                                    {
                                        RequiredActionsViewModel.SelectedKloes.Add(kloes);
                                    }
                                }
                                else
                                {
                                    if (RequiredActionsViewModel.SelectedKloes.Any(x => x.KLOEname == kloes.KLOEname))
                                    {
                                        RequiredActionsViewModel.SelectedKloes.Remove(kloes);
                                    }
                                }

                            }

                        }
                    }
                }
                else if (EditActionViewModel != null)
                {
                    // The same select-all or clear-all toggle runs against the edit view model's
                    // list, with the same KLOEname checks for adding and removing.
                    if (stackLayout.BindingContext is  Models.HomeVisit.SectionKloesModel selectedSection)
                    {
                        var SelectedkloeCount = selectedSection.Where(x => x.TickMarkVisibility)?.ToList()?.Count;
                        var checkAllkloes = selectedSection.Count;

                        // Example: with 4 items, 1 of them ticked, the counts differ, so all 4 are
                        // ticked and the 3 missing names are added to the list.
                        if (SelectedkloeCount == checkAllkloes)
                        {
                            selectedSection.ForEach(x => x.TickMarkVisibility = false);
                        }
                        else
                        {
                            selectedSection.ForEach(x => x.TickMarkVisibility = true);
                        }
                        // Each item is added or removed one at a time, so any listener on
                        // SelectedKloes sees a separate change for each item.
                        foreach (var kloes in selectedSection)
                        {
                            if (kloes.TickMarkVisibility)
                            {
                                if (!EditActionViewModel.SelectedKloes.Any(x => x.KLOEname == kloes.KLOEname))
                                {
                                    EditActionViewModel.SelectedKloes.Add(kloes);
                                }
                            }
                            else
                            {
                                if (EditActionViewModel.SelectedKloes.Any(x => x.KLOEname == kloes.KLOEname))
                                {
                                    EditActionViewModel.SelectedKloes.Remove(kloes);
                                }
                            }

                        }

                    }
                }
                // This block runs after the required or edit branch in the same call, but it only
                // acts for the create or tabbed view models. As in those branches, only a fully
                // ticked section is cleared; any other tap selects all of the tapped section.
                if (!(stackLayout.BindingContext is Models.HomeVisit.SectionKloesModel tappedSection && tappedSection.All(x => x.TickMarkVisibility)))
                {
                    // The condition above reads the tick marks after any required or edit branch
                    // has already toggled them in this same call. An empty section passes All, so
                    // it goes to the clearing branch below.
                    if (CreateNewActionViewModel != null)
                    {
                        if (stackLayout.BindingContext is Models.HomeVisit.SectionKloesModel section)
                        {
                                // Every item in the section is ticked and flagged as selected,
                                // including items that were already ticked before the tap.
                                foreach (var kloes in section)
                                {
                                    kloes.TickMarkVisibility = true;
                                    kloes.IsKloeSelected = kloes.TickMarkVisibility;
                                    // An item that is already in the list is not added again.
                                    if (!CreateNewActionViewModel.SelectedKloes.Contains(kloes))
                                    {
                                        CreateNewActionViewModel.SelectedKloes.Add(kloes);
                                    }
                                }
                                // The flag only flips when the binding context is a section.
                                _isSectionSelected = true;
                        }
                    }
                    else if (ActionTabbedViewModel != null)
                    {
                        // This is the same select-all path, run for the tabbed view model, which
                        // is consulted only when no create view model is set.
                        if (stackLayout.BindingContext is Models.HomeVisit.SectionKloesModel section)
                        {
                                foreach (var kloes in section)
                                {
                                    kloes.TickMarkVisibility = true;
                                    kloes.IsKloeSelected = kloes.TickMarkVisibility;
                                    if (!ActionTabbedViewModel.SelectedKloes.Contains(kloes))
                                    {
                                        ActionTabbedViewModel.SelectedKloes.Add(kloes);
                                    }
                                }
                                // This flag is set only once the section loop has finished, and
                                // only when the binding context really is a section.
                                _isSectionSelected = true;
                        }
                    }
                }
                else
                {
                    // This branch runs when every item in the tapped section is ticked, and it
                    // clears the whole section from the create or tabbed list.
                    if (CreateNewActionViewModel != null)
                    {
                        if (stackLayout.BindingContext is Models.HomeVisit.SectionKloesModel section)
                        {
                                foreach (var kloes in section)
                                {
                                    // The tick mark and IsKloeSelected are both cleared, and each
                                    // item is passed to Remove whether or not it is currently in
                                    // the list.
                                    kloes.TickMarkVisibility = false;
                                    kloes.IsKloeSelected = kloes.TickMarkVisibility;
                                    CreateNewActionViewModel.SelectedKloes.Remove(kloes);
                                }
                                _isSectionSelected = false;
                        }
                    }
                    else if (ActionTabbedViewModel != null)
                    {
                        // This is the tabbed counterpart of the clearing loop, reached only when
                        // no create view model is set.
                        if (stackLayout.BindingContext is Models.HomeVisit.SectionKloesModel section)
                        {
                                foreach (var kloes in section)
                                {
                                    kloes.TickMarkVisibility = false;
                                    kloes.IsKloeSelected = kloes.TickMarkVisibility;
                                    ActionTabbedViewModel.SelectedKloes.Remove(kloes);
                                }
                                // The flag is reset only after the tabbed list has been cleared
                                // for this section.
                                _isSectionSelected = false;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are written through LoggingManager.Error, and the tick marks changed
                // before the failure are kept.
                LoggingManager.Error(ex);
            }
        }
    }
}
