/*
 * Draws white guides over a 720x1280 image area centred on the screen: four L-shaped corner marks
 * and four half-transparent boxes for the search rectangles in Constants. CreateBox works on the
 * main thread. It reads the stored resolution, turns it to portrait and computes centring offsets.
 * Every position then passes through ImageCoord.ToScreenCoord before it becomes absolute layout
 * bounds. ImageCoord takes the view's current Width and Height, so the view must already be sized
 * when CreateBox runs. Each call adds children without removing earlier ones.
 */
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Models.Intern;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace SpreaderToolbox.Models.UI
{
    public sealed class FocusView : AbsoluteLayout
    {
        public FocusView()
        {
            BackgroundColor = Xamarin.Forms.Color.Transparent;
        }

        public void CreateBox()
        {
            // add centered box on screen

            Device.BeginInvokeOnMainThread(async () =>
            {
                PropertyService PropertyService = new Core.Services.PropertyService();
                Xamarin.Forms.Rectangle realResolution = PropertyService.LoadResolution();
                // Swaps the sides so Height is the longer one; a stored 1920x1080 becomes width
                // 1080 and height 1920.
                if (realResolution.Height < realResolution.Width)
                    realResolution = new Xamarin.Forms.Rectangle(0, 0, realResolution.Height, realResolution.Width);

                // this is the offset, because of the image is (1280*720) and
                // will be centered .  
                int offSetX = (int)((realResolution.Width - 720d) / 2);
                // For 1080x1920, offSetX is (1080-720)/2 = 180 and this is (1920-1280)/2 = 320; a
                // screen smaller than the image gives negative offsets.
                int offSetY = (int)((realResolution.Height - 1280d) / 2);

                ImageCoord imageCoord = new ImageCoord(Width, Height, (int)realResolution.Width, (int)realResolution.Height);
                
                // Corner anchors sit at image x 10 and 710 and y 90 and 1190. Upper-left bars
                // start at their anchor, and the other helpers shift their bars back toward it.
                AddLeftUpperCorner(this, imageCoord, 10+offSetX, 90 +offSetY);
                AddLeftBottomCorner(this, imageCoord, 10 + offSetX, 1190 + offSetY);
                AddRightUpperCorner(this, imageCoord, 710 + offSetX, 90 + offSetY);
                AddRightBottomCorner(this, imageCoord, 710 + offSetX, 1190 + offSetY);

                SearchRectangle(this, imageCoord, Constants.UpperRightRectangle, offSetX, offSetY);
                SearchRectangle(this, imageCoord, Constants.LowerRightRectangle, offSetX, offSetY);
                SearchRectangle(this, imageCoord, Constants.UpperLeftRectangle, offSetX, offSetY);
                SearchRectangle(this, imageCoord, Constants.LowerLeftRectangle, offSetX, offSetY);
            }
            );
        }

        private void AddLeftUpperCorner(AbsoluteLayout al, ImageCoord coord, int x, int y)
        {
            BoxView bv1 = CreateBoxView(coord, x, y, 60, 5);
            BoxView bv2 = CreateBoxView(coord, x, y, 5, 60);

            al.Children.Add(bv1);
            al.Children.Add(bv2);
        }

        private void AddLeftBottomCorner(AbsoluteLayout al, ImageCoord coord, int x, int y)
        {
            // Subtracting the bar length divided by Factor moves the bar up so it ends at y; the
            // sizes 60 and 5 are passed unscaled.
            BoxView bv1 = CreateBoxView(coord, x, y - (int)(5 / coord.Factor()), 60, 5);
            BoxView bv2 = CreateBoxView(coord, x, y - (int)(60 / coord.Factor()), 5, 60);

            al.Children.Add(bv1);
            al.Children.Add(bv2);
        }

        private void AddRightUpperCorner(AbsoluteLayout al, ImageCoord coord, int x, int y)
        {
            BoxView bv1 = CreateBoxView(coord, x - (int)(65 / coord.Factor()), y, 60, 5);
            BoxView bv2 = CreateBoxView(coord, x - (int)(5 / coord.Factor()), y, 5, 60);

            al.Children.Add(bv1);
            al.Children.Add(bv2);
        }

        private void AddRightBottomCorner(AbsoluteLayout al, ImageCoord coord, int x, int y)
        {
            BoxView bv1 = CreateBoxView(coord, x - (int)(60 / coord.Factor()), y - (int)(5 / coord.Factor()), 60, 5);
            BoxView bv2 = CreateBoxView(coord, x - (int)(5 / coord.Factor()), y - (int)(60 / coord.Factor()), 5, 60);

            al.Children.Add(bv1);
            al.Children.Add(bv2);
        }

        private void SearchRectangle(AbsoluteLayout al, ImageCoord coord, PRectangle search, int xOff, int yOff)
        {
            // Horizontal position and width come from the rectangle's y fields, and vertical
            // position and height from its x fields. Sizes are multiplied by Factor, positions go
            // through ToScreenCoord, and opacity is 0.5.
            BoxView bv1 = CreateBoxView(coord, 
                search.lL.y + xOff , 
                search.lL.x + yOff, 
                (int)((search.uL.y - search.lL.y) * coord.Factor()), 
                (int)((search.uR.x - search.uL.x) * coord.Factor()),
                0.5);
            

            al.Children.Add(bv1);
        }



        private BoxView CreateBoxView(ImageCoord coord, int x, int y, int w, int h, double opacity = 1.0)
        {
            BoxView bv = new BoxView();
            bv.BackgroundColor = Xamarin.Forms.Color.White;
            bv.Opacity = opacity;
            Point p = coord.ToScreenCoord(new Point(x, y));
            // No proportional flags are set, so all bounds are absolute; only the corner point is
            // converted, while width and height are used as given.
            AbsoluteLayout.SetLayoutBounds(bv, new Xamarin.Forms.Rectangle()
            {
                Left = p.X,
                Top = p.Y,
                Height = h,
                Width = w
            });

            return bv;
        }

    }
}
