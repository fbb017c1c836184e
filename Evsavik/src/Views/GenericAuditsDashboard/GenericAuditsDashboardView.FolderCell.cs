/*
 * Builds the page's folder list rows in code rather than XAML. The constructor loads the XAML,
 * then gives the list a template that calls CreateFolderCell for each row. That method makes a
 * bold label bound to FolderName inside a white padded layout. It picks font size and padding by
 * device idiom and then by platform, using the two selector helpers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAuditsDashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GenericAuditsDashboardView : ContentPage
	{
		public GenericAuditsDashboardView ()
		{
			InitializeComponent ();
			// Must run after InitializeComponent, which is what creates FoldersListView.
			FoldersListView.ItemTemplate = new DataTemplate(CreateFolderCell);
		}

		private static object CreateFolderCell()
		{
			// On an Android tablet the font size resolves to the tablet trio, giving 20.
			var folderLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.FromRgb(22, 37, 57),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = IdiomValue(
					PlatformValue(16d, 18d, 20d),
					PlatformValue(18d, 20d, 25d))
			};
			// The path is resolved against each row's binding context, the list item.
			folderLabel.SetBinding(Label.TextProperty, "FolderName");

			var layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Padding = IdiomValue(
					PlatformValue(new Thickness(10), new Thickness(10), new Thickness(40)),
					PlatformValue(new Thickness(10), new Thickness(10), new Thickness(45)))
			};
			layout.Children.Add(folderLabel);

			return new ViewCell { View = layout };
		}

		private static T PlatformValue<T>(T ios, T android, T windows)
		{
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					return ios;
				case Device.Android:
					return android;
				case Device.UWP:
					return windows;
				default:
					// Any other platform gets default(T), meaning a zero font size or zero
					// padding.
					return default(T);
			}
		}

		/// <summary>
		/// Any idiom other than phone or tablet, such as desktop or TV, yields the tablet value.
		/// </summary>
		private static T IdiomValue<T>(T phone, T tablet)
		{
			switch (Device.Idiom)
			{
				case TargetIdiom.Phone:
					return phone;
				case TargetIdiom.Tablet:
					return tablet;
				default:
					return tablet;
			}
		}
	}
}
