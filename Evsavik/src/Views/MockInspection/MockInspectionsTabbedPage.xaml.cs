/*
 * Tabbed page that shows one audit through four child pages, each built from the same AuditV2 and
 * added in order: sections, rationale, KLOE wizard and actions. Tab icons are set only on iOS,
 * while the bar colours set at the end apply on every platform. Any exception during setup is
 * logged, and the page keeps whatever tabs were added before it.
 */
using Evsavik.Dtos;
using Evsavik.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MockInspectionsTabbedPage : TabbedPage
    {
        public MockInspectionsTabbedPage(AuditV2 auditV2)
        {
            try
            {
                InitializeComponent();

                var mockInspectionSectionsView = new MockInspectionSectionsView(auditV2);
                var rationaleView = new RationaleView(auditV2);
                var kloeWizardView = new KLOEWizardView(auditV2);
                var actionsView = new ActionsView(auditV2);

                if (Device.RuntimePlatform == Device.iOS)
                {
                    SetValue(TabbedPage.BarBackgroundColorProperty, Color.FromHex("#273143"));
                    SetValue(TabbedPage.BarTextColorProperty, Color.White);
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    mockInspectionSectionsView.Icon = "sections.png";
                    rationaleView.Icon = "rationale.png";
                    kloeWizardView.Icon = "kloe.png";
                    actionsView.Icon = "mockInspectionsaction.png";
                }
                // Runs on every platform, so on iOS it replaces the colours set in the first iOS
                // block.
                SetValue(TabbedPage.BarBackgroundColorProperty, Color.FromHex("#0b1d35"));
                SetValue(TabbedPage.BarTextColorProperty, Color.White);

                Children.Add(mockInspectionSectionsView);
                Children.Add(rationaleView);
                Children.Add(kloeWizardView);
                Children.Add(actionsView);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
