/*
 * Maps a nullable vk value onto distribution-quality bands, and a missing value gives Unknown.
 */
namespace SpreaderToolbox.Models.Intern.ArgusXt
{
	public static class VkToDistributionQualityConverter
	{
		public static DistributionQuality ToDistributionQuality(this double? vk)
		{
			if(!vk.HasValue)
			{
				return DistributionQuality.Unknown;
			}

			// Upper bounds are exclusive: 5.9 is Excelent, 6 is Good, 10 is Poor, and 16 or more
			// is Bad.
			if(vk < 6)
			{
				return DistributionQuality.Excelent;
			}
			else if(vk < 10)
			{
				return DistributionQuality.Good;
			}
			else if(vk < 16)
			{
				return DistributionQuality.Poor;
			}
			else
			{
				return DistributionQuality.Bad;
			}
		}
	}
}
