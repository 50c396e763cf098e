namespace HighlightingSystem
{
	/// <summary>
	/// Blur directions.
	/// </summary>
	public enum BlurDirections 
	{
		/// <summary>
		/// Only diagonal directions will be used.
		/// </summary>
		Diagonal = 0, 
		/// <summary>
		/// Only straight directoins will be used.
		/// </summary>
		Straight, 
		/// <summary>
		/// Both straight and diagonal directions will be used.
		/// </summary>
		All
	};

	/// <summary>
	/// Anti-Aliasing options.
	/// </summary>
	public enum AntiAliasing
	{
		/// <summary>
		/// Using QualitySettings AA settings.
		/// MSAA 2x will be used if AA settings are disabled.
		/// </summary>
		QualitySettings,
		/// <summary>
		/// AA is disabled regardless of quality settings.
		/// </summary>
		Disabled, 
		/// <summary>
		/// MSAA 2x is used regardless of quality settings.
		/// </summary>
		MSAA2x, 
		/// <summary>
		/// MSAA 4x is used regardless of quality settings.
		/// </summary>
		MSAA4x, 
		/// <summary>
		/// MSAA 8x is used regardless of quality settings.
		/// </summary>
		MSAA8x
	}
}
