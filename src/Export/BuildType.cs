/*
 * Lists the kinds of build a job can run, including three preview modes.
 */
namespace Export
{
	public enum BuildType
	{
		FlashCompiler,
		QtiExport,
		PagePreview,
		QMLExport,
		Qti2Export,
		SectionPreview,
		FlashCompilerPreview
	}
}
