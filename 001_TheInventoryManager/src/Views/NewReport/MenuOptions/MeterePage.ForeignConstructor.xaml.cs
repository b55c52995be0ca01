/*
 * Builds the list's item template in the page constructor: every row becomes a 100 by 100 tile
 * that shows the item's DisplayItemImage photo. When the item's IsCheckPhoto is true, a dimmed
 * overlay with a centred icon covers the photo. Long presses and single presses on each tile go to
 * the page's two press handlers.
 */
using System;
using TheInventoryManager.Extention;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TheInventoryManager.Views.NewReport.MenuOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeterePage : ContentPage, IDisposable
    {
		public MeterePage ()
		{
			// This must run before the template is set, because ListViewOne is created by the XAML
			// load.
			InitializeComponent ();

			// The list calls this factory for each cell it creates, so each tile gets its own
			// views and event subscriptions, and its bindings use that cell's item.
			ListViewOne.ItemTemplate = new DataTemplate(() =>
			{
				//Build grid
				var root = new ExtGrid()
				{
					ColumnSpacing = 5,

					Margin = 5,
					Padding = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 100,
					WidthRequest = 100,
					RowSpacing = 0,
					RowDefinitions =
					  {
						  new RowDefinition { Height = new GridLength(100) },
					  }
				};
				root.LongPressActivated += BtnImage_LongPressActivated;
				root.SinglePress += BtnImage_SinglePress;


				var btn = new Frame
				{
					HasShadow = false,
					BackgroundColor = Color.White,
					Margin = 0,
					Padding = 0,
					CornerRadius = 0,
					HeightRequest = 100,
					WidthRequest = 100,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,

				};
				var grd = new Grid()
				{
					Margin = 0,
					Padding = 0,
					ColumnSpacing = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 100,
					WidthRequest = 100,
					RowSpacing = 0,
					VerticalOptions = LayoutOptions.FillAndExpand,
				};

				var Img = new Image()
				{
					Margin = 0,
					Aspect = Aspect.AspectFill,
					HeightRequest = 100,
					WidthRequest = 100,
				};
				Img.SetBinding(Image.SourceProperty, new Binding("DisplayItemImage"));
				grd.Children.Add(Img);

				// This is added to grd after Img, so it draws over the photo, and its 0.4 alpha
				// black dims the image.
				StackLayout bdImg = new StackLayout()
				{
					Margin = 0,
					BackgroundColor = new Color(0, 0, 0, 0.4),
					HeightRequest = 100,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					WidthRequest = 100,

				};
				// The overlay and its icon show only while IsCheckPhoto is true.
				bdImg.SetBinding(IsVisibleProperty, new Binding("IsCheckPhoto", BindingMode.TwoWay));
				Image img = new Image()
				{
					Margin = 0,
					Aspect = Aspect.AspectFill,
					BackgroundColor = Color.Transparent,
					HeightRequest = 32,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Source = ImageSource.FromFile("iconRounded.png"),
					VerticalOptions = LayoutOptions.CenterAndExpand,
					WidthRequest = 32,

				};
				bdImg.Children.Add(img);
				grd.Children.Add(bdImg);
				btn.Content = grd;
				root.Children.Add(btn);


				return root;
			});
		}
	}
}
