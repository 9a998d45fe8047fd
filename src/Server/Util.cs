using System.Security.Cryptography;
using System.Text;

namespace QuizMaker.Server
{
	/// <summary>
	/// Hashing for the requests: data holds field names and values in turn.
	/// </summary>
	public static class Util
	{
		public static string Sha256(string text)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
			StringBuilder hex = new StringBuilder();
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
		}

		/// <summary>
		/// The field names in the order they were added, joined by commas.
		/// </summary>
		public static string generateOrderString(string[] data)
		{
			StringBuilder order = new StringBuilder();
			for (int i = 0; i < data.Length - 1; i += 2)
			{
				if (order.Length > 0)
					order.Append(",");
				order.Append(data[i]);
			}
			return order.ToString();
		}

		/// <summary>
		/// The digest of the field values in order followed by the Date header's value.
		/// </summary>
		public static string generateHash(string[] data, string date)
		{
			StringBuilder values = new StringBuilder();
			for (int i = 1; i < data.Length; i += 2)
			{
				values.Append(data[i]);
			}
			values.Append(date);
			return Sha256(values.ToString());
		}
	}
}
