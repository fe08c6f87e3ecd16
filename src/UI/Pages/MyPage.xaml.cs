/*
 * Builds the page in code rather than XAML: a yellow grid becomes the page content and holds one
 * image loaded by file name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALBEVIO.UI.Pages
{
    public class MyPage : ContentPage
    {
        public MyPage()
        {
            var grid = new Grid()
            {
                BackgroundColor = Color.Yellow,
            };

            var image = new Image()
            {
                Source = "us_cover_front_3d2.png",
                HeightRequest = 40,
                WidthRequest = 20
            };
            // Added without a row or column, so the image goes in the grid's first cell.
            grid.Children.Add(image);
            this.Content = grid;
        }
    }
}
