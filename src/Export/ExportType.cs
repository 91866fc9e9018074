/*
 * Names five export output formats, numbered from zero in declaration order.
 */
namespace Export
{
	public enum ExportType
	{
		QTI,
		HTML,
		SCORM,
		QMPERCEPTION,
		QTI2
	}
}
