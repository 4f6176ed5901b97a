using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using PCLStorage;
using Xamarin.Forms;

namespace Sources.Backend.Common
{
	/// <summary>
	/// Helpers for XML nodes, local files and colours.
	/// </summary>
	public static class Tool
	{
		/// <summary>
		/// The value of the child element of that name, null when there is none.
		/// </summary>
		public static string elementValue(XElement element, string name)
		{
			XElement child = element.Element(name);
			return child == null ? null : child.Value;
		}

		/// <summary>
		/// Null when the file is absent.
		/// </summary>
		public static async Task<string> ReadTextFileAsync(IFolder folder, string filename)
		{
			byte[] bytes = await ReadBytesFileAsync(folder, filename);
			if (bytes == null)
			{
				return null;
			}
			using (var reader = new StreamReader(new MemoryStream(bytes)))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Null when the file is absent.
		/// </summary>
		public static async Task<byte[]> ReadBytesFileAsync(IFolder folder, string filename)
		{
			if (await folder.CheckExistsAsync(filename) != ExistenceCheckResult.FileExists)
			{
				return null;
			}
			IFile file = await folder.GetFileAsync(filename);
			using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.Read))
			using (var memory = new MemoryStream())
			{
				await stream.CopyToAsync(memory);
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Creates the file, or replaces it when it exists.
		/// </summary>
		public static async Task WriteTextToFileAsync(IFolder folder, string filename, string text)
		{
			IFile file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
			await file.WriteAllTextAsync(text);
		}

		/// <summary>
		/// The colour as CSS writes it, such as #1a4a7a.
		/// </summary>
		public static string FormatHtml(Color color)
		{
			return string.Format("#{0:x2}{1:x2}{2:x2}", (int)(color.R * 255 + 0.5), (int)(color.G * 255 + 0.5), (int)(color.B * 255 + 0.5));
		}
	}
}
