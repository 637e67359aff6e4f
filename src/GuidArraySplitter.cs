using System;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// Splits long id lists so that no query is sent more than MAX_LENGTH ids at once.
	/// </summary>
	public static class GuidArraySplitter
	{
		public const int MAX_LENGTH = 2000;

		/// <summary>
		/// Returns the ids as one array when there are at most MAX_LENGTH of them, otherwise as
		/// consecutive arrays of at most MAX_LENGTH ids each, in the original order.
		/// </summary>
		public static Guid[][] SplitIfGT2000(Guid[] ids)
		{
			if (ids.Length <= MAX_LENGTH)
				return new[] { ids };

			Guid[][] result = new Guid[(ids.Length + MAX_LENGTH - 1) / MAX_LENGTH][];
			for (int i = 0; i < result.Length; i++)
			{
				int start = i * MAX_LENGTH;
				result[i] = new Guid[Math.Min(MAX_LENGTH, ids.Length - start)];
				Array.Copy(ids, start, result[i], 0, result[i].Length);
			}
			return result;
		}
	}
}
