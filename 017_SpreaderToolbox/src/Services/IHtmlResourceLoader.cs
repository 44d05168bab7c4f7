/*
 * Maps a LegalTextType to an HtmlWebViewSource for a Xamarin.Forms WebView.
 */
using SpreaderToolbox.Enum;
using Xamarin.Forms;

namespace SpreaderToolbox.Services
{
    public interface IHtmlResourceLoader
    {
        HtmlWebViewSource Load(LegalTextType textType);
    }
}
