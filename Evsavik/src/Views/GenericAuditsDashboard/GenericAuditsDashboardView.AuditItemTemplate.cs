/*
 * Builds, in code, the visual tree of one audit row for the generic audits dashboard page and
 * returns it as a ViewCell. Each call to LoadDataTemplate creates a new set of controls, so no
 * view is shared between cells. All item data arrives through bindings resolved against the cell's
 * binding context. From top to bottom the row holds a status and open/closed badge pair, a bold
 * title, a completion line with a coloured bar, thin separators, a two-column due date and
 * frequency grid, and a green "Manage Audit" badge in a grey strip. Sizes vary by device idiom and
 * platform through Device.OnIdiom and Device.OnPlatform.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAuditsDashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericAuditsDashboardView : ContentPage
    {
        /// <summary>
        /// Holds no state; its single method is the whole template, and the class is visible only
        /// inside the page.
        /// </summary>
        private sealed class AuditItemTemplate
        {
            /// <summary>
            /// Returns the cell typed as object. The bound paths used below (StatusText,
            /// StatusColor, OpenClosedStr, CloseOrOpenColor, Title, CompletedCount,
            /// CompletedFramBackgroundColor, FrequencyString, DueDateStr) are looked up on whatever
            /// item becomes the binding context. If a path is missing, Xamarin.Forms leaves that
            /// target at its default rather than throwing.
            /// </summary>
            internal object LoadDataTemplate()
            {
				// White text is readable here only because the frame around it takes its
				// background from StatusColor.
				Label statusLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				statusLabel.SetBinding(Label.TextProperty, new Binding("StatusText"));
				Frame frameStatus = new Frame
				{
					CornerRadius = 10,
					HasShadow = false,
					Padding = new Thickness(3, 2, 3, 2),
					Margin = new Thickness(0, 0, 0, 0),
					Content = statusLabel
				};
				// The background is bound rather than fixed, so the status pill's colour follows
				// the item's StatusColor.
				frameStatus.SetBinding(Frame.BackgroundColorProperty, new Binding("StatusColor"));

				Label openCloseLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				openCloseLabel.SetBinding(Label.TextProperty, new Binding("OpenClosedStr"));
				// The same CloseOrOpenColor path drives this text colour and also the frame
				// outline below, so the badge text and border always match on a fixed white fill.
				openCloseLabel.SetBinding(Label.TextColorProperty, new Binding("CloseOrOpenColor"));
				Frame openCloseFrame = new Frame
				{
					BackgroundColor = Color.White,
					HasShadow = false,
					CornerRadius = 10,
					Padding = new Thickness(3, 2, 3, 2),
					Content = openCloseLabel
				};
				openCloseFrame.SetBinding(Frame.OutlineColorProperty, new Binding("CloseOrOpenColor"));

				// EndAndExpand pushes the two badges to the right edge of the row, and Spacing 4
				// keeps a small gap between them.
				StackLayout openCloseStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children =
					{
						frameStatus,
						openCloseFrame
					},
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Spacing = 4
				};

				// Device.OnIdiom first picks the phone or tablet branch, then Device.OnPlatform
				// picks by platform. For example, an Android phone gets 20 and an iOS tablet gets
				// 18.
				Label titleLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.FromHex("#686868"),
					FontSize = Device.OnIdiom(
								phone: Device.OnPlatform<double>(iOS: 18, Android: 20, WinPhone: 20),
								tablet: Device.OnPlatform<double>(iOS: 18, Android: 20, WinPhone: 25)
							),
					HorizontalOptions = LayoutOptions.StartAndExpand
				};
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				StackLayout titleStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children =
					{
						titleLabel
					}
				};

				// The fixed caption and the bound count are spans of one FormattedString, so they
				// render and wrap as a single line of text.
				Span completedLabel = new Span
				{
					Text = "Completed: ",
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					TextColor = Color.FromHex("#909FA7"),
				};
				Span cSpan = new Span
				{
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					TextColor = Color.FromHex("#909FA7"),
				};
				// stringFormat fixes the denominator at 1: a CompletedCount of 0 shows "0/1", and
				// 1 shows "1/1".
				cSpan.SetBinding(Span.TextProperty, new Binding("CompletedCount", stringFormat: "{0}/1"));

				FormattedString formattedString = new FormattedString();
				formattedString.Spans.Add(completedLabel);
				formattedString.Spans.Add(cSpan);

				Label labelCompleted = new Label {
					FormattedText = formattedString,
					LineBreakMode = LineBreakMode.WordWrap
				};

				// This frame has no content. Its 8-unit height, full width and bound background
				// turn it into a horizontal bar whose colour comes from
				// CompletedFramBackgroundColor.
				Frame completedFrame = new Frame
				{
					BorderColor = Color.Black,
					Padding = new Thickness(0, 0, 0, 0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 8,
					VerticalOptions = LayoutOptions.Fill,
					CornerRadius = 5,
					HasShadow = false,
				};

				completedFrame.SetBinding(Frame.BackgroundColorProperty, new Binding("CompletedFramBackgroundColor"));

				// The trailing empty Label adds one text line of vertical space under the bar; the
				// main stack below uses the same spacer trick.
				StackLayout completedLayout = new StackLayout
				{ 
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Children = { labelCompleted, completedFrame, new Label() }
				};

				// A hairline separator: a 1-unit BoxView at 0.2 opacity. The padding of -5 on the
				// left and right lets the line reach 5 units past each side of the content area.
				StackLayout seperatorLayout = new StackLayout
				{
					Children = {
						new BoxView
						{
							HeightRequest = 1,
							BackgroundColor = Color.LightGray,
							Opacity = 0.2,
							HorizontalOptions = LayoutOptions.FillAndExpand,
						},
					},
					Padding = new Thickness(-5, 0, -5, 0),

				};

				Label detailLabel = new Label();
				// A fixed caption; the matching value comes from FrequencyString in the label
				// after it.
				detailLabel.Text = "To be done";
			
				// Uses the same per-idiom sizes as the due date caption: 16 on iOS and Android
				// phones, 20 on iOS tablets and 18 on Android tablets.
				detailLabel.FontSize = Device.OnIdiom(
										phone: Device.OnPlatform<double>(iOS: 16, Android: 16, WinPhone: 10),
										tablet: Device.OnPlatform<double>(iOS: 20, Android: 18, WinPhone: 14)
										);
				detailLabel.TextColor = Color.FromHex("#686868");
				detailLabel.FontAttributes = FontAttributes.Bold;
				detailLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
				detailLabel.VerticalTextAlignment = TextAlignment.Center;
				detailLabel.HorizontalOptions = LayoutOptions.Start;

				Label detailValueLabel = new Label();
				detailValueLabel.SetBinding(Label.TextProperty, new Binding("FrequencyString"));
                detailValueLabel.TextColor = Color.FromHex("#939393");
                detailValueLabel.FontSize = Device.OnIdiom(
                                                            phone: Device.OnPlatform<double>(iOS: 16, Android: 16, WinPhone: 10),
                                                            tablet: Device.OnPlatform<double>(iOS: 20, Android: 18, WinPhone: 14)
                                                            );
                detailValueLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
				detailValueLabel.VerticalTextAlignment = TextAlignment.Center;
				detailValueLabel.HorizontalOptions = LayoutOptions.Fill;

                Label dueDateLabel = new Label();
                dueDateLabel.Text = "Due date";
                dueDateLabel.FontSize = Device.OnIdiom(
                                                        phone: Device.OnPlatform<double>(iOS: 16, Android: 16, WinPhone: 10),
                                                        tablet: Device.OnPlatform<double>(iOS: 20, Android: 18, WinPhone: 14)
                                                        );
                dueDateLabel.TextColor = Color.FromHex("#686868");
                dueDateLabel.FontAttributes = FontAttributes.Bold;
                dueDateLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                dueDateLabel.VerticalTextAlignment = TextAlignment.Center;
                dueDateLabel.HorizontalOptions = LayoutOptions.Start;

                Label dueDateValueLabel = new Label();
                dueDateValueLabel.SetBinding(Label.TextProperty, new Binding("DueDateStr"));
                dueDateValueLabel.TextColor = Color.FromHex("#939393");
                // The due date value is two points smaller than its caption on phones and on iOS
                // tablets. On Android tablets both use 18.
                dueDateValueLabel.FontSize = Device.OnIdiom(
                                                            phone: Device.OnPlatform<double>(iOS: 14, Android: 14, WinPhone: 10),
                                                            tablet: Device.OnPlatform<double>(iOS: 18, Android: 18, WinPhone: 14)
                                                            );
                dueDateValueLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                dueDateValueLabel.VerticalTextAlignment = TextAlignment.Center;
                dueDateValueLabel.HorizontalOptions = LayoutOptions.Start;

                // Matches the first separator, but EndAndExpand places it at the bottom of the
                // grid cell it occupies.
                StackLayout paddingLayout = new StackLayout
				{
					Children = {
						new BoxView
						{
							HeightRequest = 1,
							BackgroundColor = Color.LightGray,
							Opacity = 0.2,
							HorizontalOptions = LayoutOptions.FillAndExpand,
						},
					},
					Padding = new Thickness(-5, 0, -5, 0),
					VerticalOptions = LayoutOptions.EndAndExpand,

				};

                // Two equal star columns split the width in half for caption and value. Children
                // go through Add(view, left, top) or Add(view, left, right, top, bottom), where
                // right and bottom are exclusive. The due date fills row 1, the separator spans
                // both columns of row 2 (sharing it with an empty Label), and frequency fills row
                // 3. Row 0 has no child, so its Auto height gets no content.
                Grid gridDetail = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) },

                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                    },
                    Children ={
                        {new Label(), 0, 2},
                        {dueDateLabel, 0, 1},
                        {dueDateValueLabel, 1, 1},
                        {paddingLayout, 0, 2, 2, 3},
                        {detailLabel, 0, 3},
                        {detailValueLabel, 1, 3}
                        }
                };

				// The body in display order; each bare Label entry is a one-line vertical spacer.
				StackLayout stack = new StackLayout
				{
					Padding = new Thickness(10),
					Orientation = StackOrientation.Vertical,
					Children =
					{
						openCloseStack,
						titleStack,
						new Label(),
						completedLayout,
						new Label(),
						seperatorLayout,
						gridDetail,
						new Label()
					}
				};

				// A green rounded badge that centres the "Manage Audit" caption. On phones it
				// requests 110 by 28 on iOS and 115 by 30 on Android; on tablets it requests 130
				// wide on both, with heights of 33 and 35.
				Frame clickFrame = new Frame
                {
					BackgroundColor = Color.FromHex("#27C24C"),
					CornerRadius = 15,
					HasShadow = false,
					Padding = new Thickness(2, 2, 2, 2),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = Device.OnIdiom(
                                    phone: Device.OnPlatform<double>(iOS: 110, Android: 115, WinPhone: 10),
                                    tablet: Device.OnPlatform<double>(iOS: 130, Android: 130, WinPhone: 14)
                                    ),
                    HeightRequest = Device.OnIdiom(
                                    phone: Device.OnPlatform<double>(iOS: 28, Android: 30, WinPhone: 10),
                                    tablet: Device.OnPlatform<double>(iOS: 33, Android: 35, WinPhone: 14)
                                    ),
                    Content = new Label
                    {
                        Text = "Manage Audit",
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
						HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.OnIdiom(
                                    phone: Device.OnPlatform<double>(iOS: 15, Android: 15, WinPhone: 10),
                                    tablet: Device.OnPlatform<double>(iOS: 18, Android: 18, WinPhone: 14)
                                    ),
                    }
				};

				// A light grey strip under the body that holds the badge. Its per-idiom height
				// request is, for example, 33 on iOS and Android phones and 40 on iOS tablets.
				StackLayout buttonStack = new StackLayout
				{
					Padding = new Thickness(5),
					BackgroundColor = Color.FromHex("#F7F7F7"),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = Device.OnIdiom(
									phone: Device.OnPlatform<double>(iOS: 33, Android: 33, WinPhone: 10),
									tablet: Device.OnPlatform<double>(iOS: 40, Android: 35, WinPhone: 14)
									),
					Children =
					{
						clickFrame
					}
				};

                // The 7-unit outer padding on white separates neighbouring cells. The bordered
                // frame draws the card, and its nested vertical stacks place the body above the
                // button strip.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Padding = new Thickness(7),
                        BackgroundColor = new Color(1, 1, 1, 1),
                        Children =
                        {
							new Frame
							{
								BorderColor = Color.FromHex("#DFDFDF"),
								HasShadow = false,
								Padding = new Thickness(5),
								BackgroundColor = Color.FromHex("#FFFFFF"),
								Content =
									new StackLayout
									{
										Orientation = StackOrientation.Vertical,
										HorizontalOptions = LayoutOptions.FillAndExpand,
										VerticalOptions = LayoutOptions.FillAndExpand,
										Children = {
											new StackLayout
											{
												Orientation = StackOrientation.Vertical,
												HorizontalOptions = LayoutOptions.FillAndExpand,
												VerticalOptions = LayoutOptions.FillAndExpand,
												Children = {
													stack,
													buttonStack
												}
											}
										}
									}
							}
						}

                    }
                };
            }
        }
    }
}
