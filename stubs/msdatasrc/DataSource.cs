// Stand-in for the msdatasrc interop assembly (OLE DB data-source interface; not served by any registry):
// only the type Minevan names. OWC components that can feed another component implement it.

namespace msdatasrc
{
	/// <summary>
	/// An object that can be bound as the data source of an OWC component (a PivotTable feeding a chart).
	/// </summary>
	public interface DataSource
	{
	}
}
