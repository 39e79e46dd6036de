/*
 * Response body wrapping a sequence of prop entries.
 */
using System.Collections.Generic;

namespace Lorronix.Library.Services.Communication;

public class PropResponse
{
    public IEnumerable<PropItemData> Props { get; set; }
}
