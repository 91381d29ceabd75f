namespace AlmeFen
{
	/// <summary>
	/// The asset loader's kinds. The names of Language and Platform are path parts of the download URL.
	/// </summary>
	public static class Define
	{
		public enum Language
		{
			jp,
		}

		public enum Platform
		{
			Android,
		}

		/// <summary>What a loaded entry is: a bundle of assets, a scene bundle or a raw file.</summary>
		public enum EntryType
		{
			Asset,
			Scene,
			Raw,
		}
	}
}
