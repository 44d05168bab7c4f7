/*
 * A plain list of strings that adds no members of its own.
 */
using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public class SpreadTableCountriesSyncResponseDto : List<string>
	{

	}
}
