// Part of the stand-in phone: what a page shows, written as text, one line a visible element.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace PhonePlatform
{
    /// <summary>
    /// Draws a page as lines of text where a platform renderer would draw native views. Hidden
    /// elements are skipped together with their children. A label, button, image, running indicator
    /// or HTML web view gives one line. A list view gives its templated rows, numbered from 1, with
    /// each row's texts joined by bars. Other elements are walked through their logical children,
    /// and Find prefers the last visible match.
    /// </summary>
    static class Screen
    {
        public static string Render(Page page)
        {
            var lines = new List<string>();
            if (page != null)
            {
                Walk(page, lines);
            }
            var text = new StringBuilder();
            text.AppendLine("--- screen: " + page?.Title);
            lines.ForEach(line => text.AppendLine(line));
            text.Append("--- end of screen");
            return text.ToString();
        }

        public static T Find<T>(Element element) where T : Element
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return null;
            }
            if (element is T found)
            {
                return found;
            }
            return Children(element).Select(Find<T>).LastOrDefault(child => child != null);
        }

        public static IReadOnlyList<Cell> Rows(ListView list)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, templated.Count).Select(index => templated[index]).ToList();
        }

        static IEnumerable<Element> Children(Element element) => ((IElementController)element).LogicalChildren;

        static void Walk(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    lines.Add(label.Text);
                    break;
                case Button button:
                    lines.Add("[" + (string.IsNullOrEmpty(button.Text) ? "button" : button.Text) + "]");
                    break;
                case Image image when image.Source != null:
                    lines.Add("image " + Describe(image.Source));
                    break;
                case ActivityIndicator indicator when indicator.IsRunning:
                    lines.Add("(busy)");
                    break;
                case WebView web when web.Source is HtmlWebViewSource html:
                    lines.Add(html.Html);
                    break;
                case ListView list:
                    if (list.IsRefreshing)
                    {
                        lines.Add("(refreshing)");
                    }
                    IReadOnlyList<Cell> rows = Rows(list);
                    for (int index = 0; index < rows.Count; index++)
                    {
                        lines.Add((index + 1) + ". " + string.Join(" | ", CellText(rows[index])));
                    }
                    break;
                default:
                    foreach (Element child in Children(element))
                    {
                        Walk(child, lines);
                    }
                    break;
            }
        }

        static IEnumerable<string> CellText(Cell cell)
        {
            var lines = new List<string>();
            if (cell is ImageCell imageCell && imageCell.ImageSource != null)
            {
                lines.Add("image " + Describe(imageCell.ImageSource));
            }
            if (cell is TextCell textCell)
            {
                lines.Add(textCell.Text);
                lines.Add(textCell.Detail);
            }
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                Walk(viewCell.View, lines);
            }
            return lines.Where(line => !string.IsNullOrEmpty(line));
        }

        static string Describe(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return "stream";
            }
        }
    }
}
