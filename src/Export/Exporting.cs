/*
 * Builds published output from an assessment held in an XmlDocument, for QTI, HTML, print, a
 * mobile widget and SCORM. Each Publish method derives a base file name and builds an ordered list
 * of replacement strings from assessment properties in getReplacementList. It copies template
 * files into the output folder, where CopyFileMakingReplacements swaps each numbered token for the
 * list entry with that index, and then starts a ZaldavelExporter build. Every publish method
 * except PublishToQTI stores the exporter, the output folder and the caller's callback in static
 * fields. The exporter's completion handler (copyJSIncludes or copyJSIncludesAllHTML) reads those
 * fields to inject script references before calling the caller back, so one export must finish
 * before the next publish call replaces them.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;
using Shared;
using Shared.DAL;
using Shared.CompilationService;


using System.ComponentModel;
using Licensing;
using Strings = StringTable.StringTable;


namespace Export
{
	/// <summary>
	/// The class has only a private constructor and static members. This attribute names the
	/// license provider that LicenseManager.Validate consults in the static constructor.
	/// </summary>
	[LicenseProvider(typeof(ProtectedLicenseProvider))]
	public class Exporting
	{
        /// <summary>
        /// Set by the HTML, print, widget and SCORM publish methods. The completion handlers call
        /// its BuildReferenceMarkup, so it must still be the exporter whose build just completed.
        /// </summary>
        private static ZaldavelExporter currentExporter = null;
        /// <summary>
        /// Invoked as the last step of copyJSIncludes and copyJSIncludesAllHTML. PublishToQTI does
        /// not set it, so after a QTI export it still holds whatever an earlier publish stored.
        /// </summary>
        private static Shared.CompilationCompleteCallback completionCallback = null;
        /// <summary>
        /// Joined to file names by plain string concatenation, with no separator added, both here
        /// and in the copy loops.
        /// </summary>
        private static string outputDirectory;

		/// <summary>
		/// Runs once, before the class is first used. If LicenseManager.Validate throws, the
		/// failure surfaces as a TypeInitializationException on every later access to the class,
		/// and the bootstrap initialization does not run.
		/// </summary>
		static Exporting()
		{
			LicenseManager.Validate(Type.GetTypeFromHandle(Metadata.HostTypes.GetRuntimeTypeHandle(33554439)));
			Bootstrap2.BootstrapHelper.Initialize();
		}

		/// <summary>
		/// Being private, this prevents instances from outside the class. It repeats the bootstrap
		/// initialization.
		/// </summary>
		private Exporting()
		{
			Bootstrap2.BootstrapHelper.Initialize();
		}

        /// <summary>
        /// Publishes/exports the loaded assessment to QTI format
        /// </summary>
        public static ArrayList PublishToQTI(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, CompilationCompleteCallback callback, string directoryAppend, string qtiVersion, string dirName)
        {
			string fileName = Path.GetFileName(qwfPath);
			// Cuts at the last dot only, so "quiz.v2.qwf" becomes "quiz.v2". A name with no dot
			// makes LastIndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
			fileName = fileName.Substring( 0, fileName.LastIndexOf(".") );
			fileName = QtiBuilder.qmCleanString(fileName) + ".swf";

			// A null content stem is stored as an empty string in the list.
			ArrayList replacements = getReplacementList(xmlDoc, xmlnsmgr, Constants.appPath+Strings.GetString(84120), fileName, null, Strings.GetString(970));

            // The caller's callback goes straight to the exporter here. No reference markup is
            // injected, and the static fields are left untouched.
            ZaldavelExporter exporter = new ZaldavelExporter(xmlDoc, xmlnsmgr, Constants.tempPath+Strings.GetString(84158), dirName, fileName, compilationStatus, callback, qtiVersion);
            // Entry 14 of the list is the questions-per-test value computed in getReplacementList.
            exporter.Export(BuildType.FlashCompiler, (string)replacements[14]);
            return replacements;
        }

        /// <summary>
        /// Publishes/exports the loaded assessment to HTML format
        /// </summary>
        public static ArrayList PublishToHTML(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, CompilationCompleteCallback inCallback, string directoryAppend, string outputType, string dirName)
        {
            // Stored before the build starts, because copyJSIncludes invokes it once the build
            // completes.
            completionCallback = inCallback;

            string fileName = Path.GetFileName(qwfPath);
			fileName = fileName.Substring( 0, fileName.LastIndexOf(".") );
            // Unlike QTI and print, no ".swf" suffix is added. The bare cleaned name serves both
            // as the flash file name entry and, after the prefix, as the content stem.
            fileName = QtiBuilder.qmCleanString(fileName);

            ArrayList replacements = getReplacementList(xmlDoc, xmlnsmgr, Constants.appPath+Strings.GetString(84120), fileName, Strings.GetString(3980)+fileName, Strings.GetString(970));

            // For this directoryAppend value, several entries are overwritten before any template
            // is copied: 11–13 (results parameter, contact parameter and results password from
            // addSendURLS), 17 (player placement) and 44. Entry 45 was copied from entry 12 while
            // the list was built, so it keeps the earlier contact value.
            if(directoryAppend.Equals(Strings.GetString(84184)))
            {
                replacements[11] = Strings.GetString(84196);
                replacements[12] = Strings.GetString(84218);
                replacements[13] = Strings.GetString(84240);
				replacements[17] = Strings.GetString(84268);
				
                replacements[44] = Strings.GetString(84292);
            }
            // Templates are copied only for these two directoryAppend values. For any other value,
            // the file that copyJSIncludes later opens must already exist in dirName.
            if( directoryAppend.Equals(Shared.Miscellenous.Messages.GetString(Strings.GetString(84312))) ||  directoryAppend.Equals(Strings.GetString(84184)) )
            {
                ArrayList files = new ArrayList( Directory.GetFiles(Constants.appPath+Strings.GetString(84120)) ); 
                foreach(string s in files)
                {
                    // Splitting with a count limit of 500 and taking the last token leaves only
                    // the file name. The source path is then rebuilt from the template folder.
                    // Each file is read as text and rewritten as UTF-8, whatever its type.
                    string[] pathTokens = s.Split(Strings.GetString(1720).ToCharArray(), 500);
                    string pathEnd = pathTokens[pathTokens.Length-1];
                    CopyFileMakingReplacements(Constants.appPath+Strings.GetString(84120)+pathEnd, dirName+pathEnd, replacements);
                }
            }
            // Must be assigned before Export, since the completion handler reads files from this
            // folder.
            outputDirectory = dirName;

            // copyJSIncludes stands in for the caller's callback, which then runs through
            // completionCallback after the HTML has been patched.
            currentExporter = new ZaldavelExporter(xmlDoc, xmlnsmgr, Constants.tempPath+Strings.GetString(84158), dirName, fileName, compilationStatus, new CompilationCompleteCallback(copyJSIncludes), outputType );
            currentExporter.Export(BuildType.FlashCompiler, (string)replacements[14]);
            return replacements;
        }

			/// <summary>
			/// Publishes/exports the loaded assessment to HTML format
			/// </summary>
			public static void PublishPrint ( string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, CompilationCompleteCallback inCallback, string dirName)
			{
				completionCallback = inCallback;

				string fileName = Path.GetFileName(qwfPath);
				fileName = fileName.Substring( 0, fileName.LastIndexOf(".") );
				// The print path keeps the ".swf" suffix, like QTI.
				fileName = QtiBuilder.qmCleanString(fileName) + ".swf";

				// The image list entry is built from the print template folder, which is also the
				// folder copied below.
				ArrayList replacements = getReplacementList(xmlDoc, xmlnsmgr, Constants.appPath+Strings.GetString(84362), fileName, null, Strings.GetString(970));

				ArrayList files = new ArrayList( Directory.GetFiles(Constants.appPath+Strings.GetString(84362)) ); 
				foreach(string s in files)
				{
					string[] pathTokens = s.Split(Strings.GetString(1720).ToCharArray(), 500);
					string pathEnd = pathTokens[pathTokens.Length-1];
					CopyFileMakingReplacements(Constants.appPath+Strings.GetString(84362)+pathEnd, dirName+pathEnd, replacements);
				}


				outputDirectory = dirName;

				// The "allhtml" output type pairs with copyJSIncludesAllHTML, which patches every
				// top-level .html file instead of a single one.
				currentExporter = new ZaldavelExporter(xmlDoc, xmlnsmgr, Constants.tempPath+Strings.GetString(84158), dirName, fileName, compilationStatus, new CompilationCompleteCallback(copyJSIncludesAllHTML),"allhtml" );
				currentExporter.Export(BuildType.FlashCompiler, (string)replacements[14]);
				// These deletes run as soon as Export returns. File.Delete ignores a missing file.
				// Other failures, such as a locked file or a missing folder, are swallowed by the
				// empty catch, and if the first delete throws, the second is skipped.
				try
				{
					System.IO.File.Delete(dirName+Strings.GetString(84400));
					System.IO.File.Delete(dirName+Strings.GetString(84426));
				}
				catch(Exception){}
			}

			/// <summary>
			/// Finds the property row by numeric id in the shared property table and reads its
			/// value for the node through PropertyShared.GetValue. It then takes field theIndex of
			/// the delimited value via ExtractUrlEncodedValue and passes the result through
			/// EscapeString. Callers in this class use field 0 as an on/off flag and field 1 as the
			/// setting that goes with it.
			/// </summary>
			public static string getEscapedValueForAssessmentStatic(XmlNode assessNode, XmlNamespaceManager xmlnsmgr, XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
			{
                DataRow property = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
                string value = PropertyShared.GetValue(assessNode, styleNode, property, xmlnsmgr, null, false);

				return QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex));
			}
			/// <summary>
			/// Same lookup and field extraction as the escaped variant, without EscapeString.
			/// Callers use it where they apply EscapeAttribute, EscapeString or their own decoding
			/// afterwards.
			/// </summary>
			public static string getUnEscapedValueForAssessmentStatic(XmlNode assessNode, XmlNamespaceManager xmlnsmgr, XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
			{
                DataRow property = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
                string value = PropertyShared.GetValue(assessNode, styleNode, property, xmlnsmgr, null, false);
                value = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex);
				return value;
			}
			
			public static string getHTMLStrippedUnEscapedValueForAssessmentStatic(XmlNode assessNode, XmlNamespaceManager xmlnsmgr, XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
			{
				// The non-greedy pattern removes each tag separately, so "<b>Hi</b> there" becomes
				// "Hi there". Because '.' does not match a newline, a tag split across lines is
				// left in place.
				return System.Text.RegularExpressions.Regex.Replace(getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, styleNode, idNumber, isStyle, delimiter, theIndex),"<.*?>",string.Empty);
			}
			
			/// <summary>
			/// Walks the text once. Characters between '&lt;' and '&gt;' go into tagBuff, and every
			/// other character goes into outBuff; the brackets themselves are dropped. A '&gt;'
			/// outside a tag is also dropped.
			/// </summary>
			private static string StripHtmlTags(string text)
			{
	            StringBuilder outBuff = new StringBuilder(text.Length);
	            StringBuilder tagBuff = new StringBuilder();
				
	            bool captureMode = false;
	 
	            for(int i = 0; i < text.Length; i++)
	            {
	                char c = text[i];
	 
	                if(c == '<')
	                {
	                    captureMode = true;
	                }
	                else if(c == '>')
	                {
	                    tagBuff = new StringBuilder();
	                    captureMode = false;
	                }
	                else
	                {
	                    if (!captureMode) 
	                        outBuff.Append(c);
	                    else
	                        tagBuff.Append(c);
	                }
	 
	            }
	            // Text after an unclosed '<' is put back without the bracket: "a<b>c<d" yields
	            // "ac" plus "d", which is "acd".
	            return outBuff.ToString() + tagBuff.ToString();
			}			
			
			public static void PublishToPhonegapWidget(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, string fileNameAddendum, string directoryName, CompilationCompleteCallback inCallback, string dirName)
			{
				// Stored for copyJSIncludes, as in PublishToHTML.
				completionCallback = inCallback;

				string fileName = Path.GetFileNameWithoutExtension(qwfPath);
				// The image list entry reads the widget folder given by directoryName, while the
				// templates copied below come from the common template folder.
				ArrayList replacements = getReplacementList(xmlDoc, xmlnsmgr, Constants.appPath + directoryName, fileName, Strings.GetString(3980) + fileName, Strings.GetString(970));
				
				ArrayList files = new ArrayList( Directory.GetFiles(Constants.appPath+Strings.GetString(84120)) );
				foreach(string s in files)
				{
					string[] pathTokens = s.Split(Strings.GetString(1720).ToCharArray(), 500);
					string pathEnd = pathTokens[pathTokens.Length-1];
					CopyFileMakingReplacements(Constants.appPath+Strings.GetString(84120)+pathEnd, dirName + pathEnd, replacements);
				}
				// A separate, shorter list fills the widget's own templates. Entry 13 of that list
				// is the flash file name.
				ArrayList phonegapReplacements = getPhonegapReplacementList(xmlDoc, xmlnsmgr, Constants.appPath + directoryName, fileName, Strings.GetString(3980) + fileName, Strings.GetString(2092));
				files = new ArrayList( Directory.GetFiles(Constants.appPath + directoryName) );
				foreach(string s in files)
				{
					string[] pathTokens = s.Split(Strings.GetString(1720).ToCharArray(), 500);
					string pathEnd = pathTokens[pathTokens.Length-1];
					// The lowercased name is checked against two suffixes. Only matching files get
					// token replacement from the widget list; all other files are copied byte for
					// byte, overwriting any file of the same name.
					if(pathEnd.ToLower().EndsWith(Strings.GetString(1222)) || pathEnd.ToLower().EndsWith(Strings.GetString(84452)))
					{
						CopyFileMakingReplacements(Shared.Constants.appPath + directoryName + pathEnd, dirName + pathEnd, phonegapReplacements);
					}
					else
					{
						System.IO.File.Copy(Shared.Constants.appPath + directoryName + pathEnd, dirName + pathEnd, true);
					}
				}
				outputDirectory = dirName;

				currentExporter = new ZaldavelExporter(xmlDoc, xmlnsmgr, Constants.tempPath+Strings.GetString(84158), dirName, fileName, compilationStatus, new CompilationCompleteCallback(copyJSIncludes),Strings.GetString(84468) );
				// Export receives entry 14 of the main list, not of the widget list.
				currentExporter.Export(BuildType.FlashCompiler, (string)replacements[14]);
			}
			
			public static void copyJSIncludes()
			{
				// Reads the single target file whole, then rewrites it at the same path.
				StreamReader reader = new StreamReader(outputDirectory+Strings.GetString(84476));
				string data = reader.ReadToEnd();
				reader.Close();
				
				// Every occurrence of the marker comment is replaced by the exporter's reference
				// markup. If the marker is missing, the file is written back unchanged.
				data = data.Replace("<!--xanderelevenincludes-->",currentExporter.BuildReferenceMarkup());
				
				StreamWriter writer = new StreamWriter(outputDirectory+Strings.GetString(84476));
				writer.Write(data);
				writer.Close();
				
				// The caller's callback runs only after the file has been rewritten. A null
				// callback passed to the publish method makes this line throw
				// NullReferenceException after the write has already happened.
				completionCallback.Invoke();
			}
			
			public static void copyJSIncludesAllHTML()
			{
				// Lists only the top level of the output folder, so HTML files in subfolders are
				// not patched.
				ArrayList files = new ArrayList( Directory.GetFiles(outputDirectory) );
				foreach(string s in files)
				{
					// The suffix test is ordinal and case-sensitive, so "page.HTML" is skipped
					// while "page.xhtml" is included. The markup is rebuilt for each matching
					// file.
					if(s.EndsWith("html"))
					{
						StreamReader reader = new StreamReader(s);
						string data = reader.ReadToEnd();
						reader.Close();
						
						data = data.Replace("<!--xanderelevenincludes-->",currentExporter.BuildReferenceMarkup());
						
						StreamWriter writer = new StreamWriter(s);
						writer.Write(data);
						writer.Close();
					}
				}
				completionCallback.Invoke();
			}

        /// <summary>
        /// Builds the widget list, which the caller applies through CopyFileMakingReplacements to
        /// selected widget template files. Of the parameters, only flashFileName is read.
        /// </summary>
        public static ArrayList getPhonegapReplacementList(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, string dirName, string flashFileName, string contentNameStem, string scormEnabled)
        {
				ArrayList replacements = new ArrayList();
				XmlNode assessNode = xmlDoc.DocumentElement.SelectSingleNode("syst/node");
				XmlNode topStyleNode = xmlDoc.DocumentElement.SelectSingleNode("style");
                // Properties 573–575 are read unescaped and then attribute-escaped, and they fill
                // entries 0–2.
                replacements.Add(QtiBuilder.EscapeAttribute( getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 573, false, ";", 0) ) );
				replacements.Add(QtiBuilder.EscapeAttribute( getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 574, false, ";", 0) ) );
				replacements.Add(QtiBuilder.EscapeAttribute( getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 575, false, ";", 0) ) );
				// getEscapedValueForAssessmentStatic has already applied EscapeString, so the
				// title and the description (property 326) go through EscapeString twice.
				string fbTitle = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 25, false, ";", 0);
				fbTitle = QtiBuilder.EscapeString(fbTitle);
				replacements.Add(fbTitle);
				string fbDescription = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 326, false, ";", 0);
				fbDescription = QtiBuilder.EscapeString(fbDescription);
				replacements.Add(fbDescription);
				replacements.Add(QtiBuilder.EscapeAttribute(getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 595, false, ";", 0)));
				replacements.Add(QtiBuilder.EscapeAttribute(getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 596, false, ";", 0)));
				// Entry 7 is escaped only once, by the getter, and gets no attribute escaping.
				replacements.Add(getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 597, false, ";", 0));
				// Each icon helper call adds a fragment only when its property has a value, so an
				// assessment with no icons set yields an empty entry. Entries 8–12 are the new
				// icons, old icons, intro, sounds and fonts groups.
				string iconResources = "";
				//New icon resources for the mobile apps
					//New icons
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 576, Strings.GetString(84500), Strings.GetString(84544));
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 577, Strings.GetString(84500), Strings.GetString(84602));
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 578, Strings.GetString(84500), Strings.GetString(84698));
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 579, Strings.GetString(84760), Strings.GetString(84816));
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 580, Strings.GetString(84760), Strings.GetString(84878));
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 581, Strings.GetString(84760), Strings.GetString(84940));
					iconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 582, Strings.GetString(84760), Strings.GetString(85004));
				replacements.Add(iconResources);
				string oldIconResources = "";
					//Old icons
					oldIconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 583, Strings.GetString(84500), Strings.GetString(85068));
					oldIconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 584, Strings.GetString(84500), Strings.GetString(85164));
					oldIconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 585, Strings.GetString(84500), Strings.GetString(85260));
					oldIconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 586, Strings.GetString(84760), Strings.GetString(85068));
					oldIconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 587, Strings.GetString(84760), Strings.GetString(85164));
					oldIconResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 588, Strings.GetString(84760), Strings.GetString(85260));
				replacements.Add(oldIconResources);
				string introResources = "";
					introResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 589, Strings.GetString(84500), Strings.GetString(85356));
					introResources += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 590, Strings.GetString(84500), Strings.GetString(85416));
				replacements.Add(introResources);
				string zaldavelSounds = "";
					zaldavelSounds += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 591, Strings.GetString(84500), Strings.GetString(85520));
					zaldavelSounds += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 592, Strings.GetString(84500), Strings.GetString(85584));
				replacements.Add(zaldavelSounds);

				string zaldavelFonts = "";
					zaldavelFonts += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 593, Strings.GetString(84500), Strings.GetString(85684));
					zaldavelFonts += returnIconResourceXMLString(assessNode, xmlnsmgr, topStyleNode, 594, Strings.GetString(84500), Strings.GetString(85738));
				replacements.Add(zaldavelFonts);

				replacements.Add(flashFileName);
				return replacements;
			}

			/// <summary>
			/// Reads field 0 of the property unescaped. For a value such as "img/a.png", it returns
			/// startXML, the attribute-escaped value, endXML and a trailing separator string; an
			/// empty or null value yields "".
			/// </summary>
			public static string returnIconResourceXMLString(XmlNode assessNode, XmlNamespaceManager xmlnsmgr, XmlNode styleNode, int attribVal, string startXML, string endXML)
			{
				string iconurl = getUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, styleNode, attribVal, false, ";", 0);
				if(iconurl != "" && iconurl != null)
					return startXML + QtiBuilder.EscapeAttribute(iconurl) + endXML + Strings.GetString(9582);
				return "";
			}
			
			public static void PublishToSCORM(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, string fileNameAddendum, string directoryName, CompilationCompleteCallback inCallback, string dirName)
			{
				// Stored for copyJSIncludes, as in the other publish methods.
				completionCallback = inCallback;

				// SCORM output uses a fixed base name and no name derived from qwfPath. The same
				// name also counts for the image-list check in getReplacementList.
				string fileName = "scormplayer";
				ArrayList replacements = getReplacementList(xmlDoc, xmlnsmgr, Constants.appPath + directoryName, fileName, Strings.GetString(3980) + fileName, Strings.GetString(2092));

				// Common templates are copied first and the SCORM folder second, with the same
				// list. A file present in both folders ends up as the SCORM version.
				ArrayList files = new ArrayList( Directory.GetFiles(Constants.appPath+Strings.GetString(84120)) );
				foreach(string s in files)
				{
					string[] pathTokens = s.Split(Strings.GetString(1720).ToCharArray(), 500);
					string pathEnd = pathTokens[pathTokens.Length-1];
					CopyFileMakingReplacements(Constants.appPath+Strings.GetString(84120)+pathEnd, dirName + pathEnd, replacements);
				}
				files = new ArrayList( Directory.GetFiles(Constants.appPath + directoryName) );
				foreach(string s in files)
				{
					string[] pathTokens = s.Split(Strings.GetString(1720).ToCharArray(), 500);
					string pathEnd = pathTokens[pathTokens.Length-1];
					CopyFileMakingReplacements(Shared.Constants.appPath + directoryName + pathEnd, dirName + pathEnd, replacements);
				}

				// Searches the output folder recursively. Removing dirName makes each path
				// relative: "out\sub\f1" with dirName "out\" gives "sub\f1", which is then wrapped
				// in a fixed prefix and a closing quote and slash.
				files = new ArrayList( Directory.GetFiles(dirName, Strings.GetString(3608), SearchOption.AllDirectories) );
				string flashFiles = "";
				foreach(string s in files)
				{
					flashFiles += Strings.GetString(85838) + s.Replace(dirName, "") + "\" />";
				}
				ArrayList flashFilesReplacement = new ArrayList();
				flashFilesReplacement.Add(flashFiles);
				// Rewrites the file in place, filling only token 0 with the collected list. Source
				// and destination can be the same file because CopyFileMakingReplacements reads it
				// whole before opening it for writing.
				CopyFileMakingReplacements(dirName + Strings.GetString(85886), dirName + Strings.GetString(85886), flashFilesReplacement);

				outputDirectory = dirName;

				// The "scorm" output type with copyJSIncludes; the caller's callback runs once the
				// include markup is in place.
				currentExporter = new ZaldavelExporter(xmlDoc, xmlnsmgr, Constants.tempPath+Strings.GetString(84158), dirName, fileName, compilationStatus, new CompilationCompleteCallback(copyJSIncludes),"scorm" );
				currentExporter.Export(BuildType.FlashCompiler, (string)replacements[14]);
			}
			
			public static void CompressDirectory(string sourceDir, string zipFileName)
			{
				// Zips sourceDir with its subfolders and keeps empty directories as entries.
				FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
				fastZip.CreateEmptyDirectories=true;
				fastZip.CreateZip(zipFileName, sourceDir, true, "");
			}

			/// <summary>
			/// Builds the ordered list behind the numbered template tokens. Token n takes entry n,
			/// so entries cannot be reordered or removed without editing every template. Each step
			/// adds exactly one entry except addSendURLS, which adds four, giving 47 entries (0–46)
			/// when no uncaught exception occurs.
			/// </summary>
			public static ArrayList getReplacementList(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, string dirName, string flashFileName, string contentNameStem, string scormEnabled)
			{
				ArrayList replacements = new ArrayList();
				// The assessment node and the top style node are passed unchecked to every
				// property read below.
				XmlNode assessNode = xmlDoc.DocumentElement.SelectSingleNode("syst/node");
				XmlNode topStyleNode = xmlDoc.DocumentElement.SelectSingleNode("style");

                DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(25);

                //title
                string title = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 25, false, ";", 0);
                title = QtiBuilder.EscapeString(title);
				replacements.Add(title);
				//Description
				replacements.Add(Strings.GetString(85934));
				
				string viewDefaultStatus = Strings.GetString(85952);
				string maxScoreDefaultStatus = Strings.GetString(85952);
				bool playerToFront = true; // playerToFront placement...
				
				// The starting value of true is always overwritten. The result is true only when
				// field 0 of property 411, lowercased, equals the fixed comparison string.
				playerToFront = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 411, false, ";", 0).ToLower().Equals(Strings.GetString(970));
				
				replacements.Add(viewDefaultStatus);
				replacements.Add(maxScoreDefaultStatus);
				
				//copyright
				DataRow dr1 = DataAccess.dsNodeSystem.Properties.Rows.Find(329);
				string copyright = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr1,xmlnsmgr, null, false);
				copyright = QtiBuilder.EscapeString(copyright);
				replacements.Add(copyright);

				//version
				DataRow dr2 = DataAccess.dsNodeSystem.Properties.Rows.Find(326);
				string version = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr2,xmlnsmgr, null, false);
				// Entry 5 is the raw value of property 326, with no decoding or escaping.
				replacements.Add(version);
			
				//partner
				DataRow dr3 = DataAccess.dsNodeSystem.Properties.Rows.Find(328);
				string partner = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr3,xmlnsmgr, null, false);
				partner = QtiBuilder.EscapeString(partner);
				replacements.Add(partner);

				//language
				DataRow dr5 = DataAccess.dsNodeSystem.Properties.Rows.Find(405);
				string language = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr5,xmlnsmgr, null, false);

                /**********************New Language Files Code **********************/
                string tempLanguage = language;
                string[] languageList;
                char[] delimiter = { ';' };
                // Splits on ';' with empty fields kept: "en;fr;" gives "en", "fr" and "". The
                // empty field is skipped by the length check below.
                languageList = tempLanguage.Split(delimiter);

                string languageTemplate = Strings.GetString(85964); ;
                StringBuilder languageBuilder = new StringBuilder();
                StringBuilder titleBuilder = new StringBuilder();

                foreach (var tempLang in languageList)
                {
                    //Check string isn't empty add to language string 
                    if (tempLang.Length > 0)
                    {
                        // The template receives the decoded, escaped language name, while the
                        // title list gets the decoded name followed by a separator string.
                        languageBuilder.AppendFormat(languageTemplate, QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(tempLang)));
                        titleBuilder.Append(Shared.Miscellenous.HttpUtility.UrlDecode(tempLang) + Strings.GetString(54176));
                    }
                }

                // If no language is set, three fixed defaults fill entry 7 instead.
                if(languageBuilder.Length == 0)
                {
                    languageBuilder.Append(Strings.GetString(86062));
                    languageBuilder.Append(Strings.GetString(86162));
                    languageBuilder.Append(Strings.GetString(86262));
                }

                // This closing text is appended even when no language was listed, so entry 20 is
                // never empty.
                titleBuilder.Append(Strings.GetString(86374));


                language = languageBuilder.ToString();
                string languageTitle = titleBuilder.ToString();

				replacements.Add(language);
				/**********************END OF New Language Files Code **********************/
				string imageTemplateFiles = "";
				if(dirName!=null)
				{
					ArrayList files = new ArrayList(Directory.GetFiles(dirName));
					string imageTemplate = Strings.GetString(86438);
					// The language builder is cleared and reused here, which is safe because its
					// content was already captured in entry 7.
					languageBuilder.Remove(0,languageBuilder.Length);
					foreach(string f in files)
					{
						// Keeps the text after the last separator string. If the separator is
						// absent, LastIndexOf returns -1 and the whole path is kept.
						languageBuilder.AppendFormat(imageTemplate,f.Substring( f.LastIndexOf(Strings.GetString(1720) )+1));
					}
					// GetFiles returns paths built from dirName. This check matches only a file
					// named exactly "scormplayer", with no extension, whose path string equals
					// dirName plus that name.
					if(!files.Contains(dirName+"scormplayer"))
					{
						languageBuilder.AppendFormat(Strings.GetString(86438),"scormplayer");
					}
					imageTemplateFiles = languageBuilder.ToString();
				}
				// The entry is added even when dirName is null, which keeps later indices stable.
				replacements.Add(imageTemplateFiles);
				replacements.Add(flashFileName);
				// Fills entries 10–13.
				addSendURLS(replacements,xmlDoc,xmlnsmgr);
				bool randomized = false;
				try
				{
					// A failure here, such as a missing flag node, is swallowed and leaves
					// randomized false.
					randomized = doesAnySectionContainRandomization(assessNode);
				}catch{}
				string questionsPerTest = Strings.GetString(51136);
				try
				{
					DataRow dr4 = DataAccess.dsNodeSystem.Properties.Rows.Find(433);
					questionsPerTest = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr4,xmlnsmgr, null, true);
					// A value below 1 or a non-number falls back to the default: "0" and "abc"
					// both give the default string.
					if(int.Parse(questionsPerTest)<1)
					{
						questionsPerTest = Strings.GetString(51136);
					}
				}
				catch
				{
					questionsPerTest = Strings.GetString(51136);
				}
				// The stored count is used only when some section is randomized; otherwise entry
				// 14 gets the default.
				if(randomized)
					replacements.Add(questionsPerTest);
				else
					replacements.Add(Strings.GetString(51136));
				
				replacements.Add(randomized.ToString());
				
				int minimumCorrectForSuccess = 1;
				try
				{
					// Reads field 1 of property 350. A value that cannot be converted leaves the
					// minimum at 1.
					minimumCorrectForSuccess = System.Convert.ToInt32((getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 350, false, ";", 1)));
				}catch{}
				replacements.Add(minimumCorrectForSuccess.ToString());
				
				replacements.Add(playerToFront.ToString().ToLower());
				DataRow dr28 = DataAccess.dsNodeSystem.Properties.Rows.Find(33);
				string storageMode = Strings.GetString(20160);
				DataRow dr29 = DataAccess.dsNodeSystem.Properties.Rows.Find(32);
				string startType = Strings.GetString(20160);
				try
				{
					// If reading the storage mode throws, the start type is not read and keeps its
					// default.
					storageMode = Shared.PropertyShared.GetValue(assessNode, topStyleNode, dr28, xmlnsmgr, null, true);

					startType = Shared.PropertyShared.GetValue(assessNode, topStyleNode, dr29, xmlnsmgr, null, true);
				}catch{}
				replacements.Add(storageMode);
				replacements.Add(startType);
				replacements.Add(languageTitle);
                                                        
				// Takes the tag-stripped, unescaped title and removes periods and six further
				// fixed strings, so "Quiz 1.0" loses its period and becomes "Quiz 10".
				string stripTitle = getHTMLStrippedUnEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 25, false, ";", 0)
				.Replace(".","")
				.Replace(Strings.GetString(1734),"")
				.Replace(Strings.GetString(7854),"")
				.Replace(Strings.GetString(7872),"")
				.Replace(Strings.GetString(13292),"")
				.Replace(Strings.GetString(7904),"")
				.Replace(Strings.GetString(7948),"");
				replacements.Add(stripTitle);
				// Entry 22 URL-decodes the property 326 value that also fills entry 5, not the
				// title.
				string unescTitle = Shared.Miscellenous.HttpUtility.UrlDecode(version);
                replacements.Add(unescTitle);

                DataRow dr3b = DataAccess.dsNodeSystem.Properties.Rows.Find(328);
                // Property 328 is read a third time, decoded without escaping for entry 23, and
                // decoded and escaped for entry 26.
                string partner2 = Shared.PropertyShared.GetValue(assessNode, topStyleNode, dr3b, xmlnsmgr, null, false);
                partner2 = Shared.Miscellenous.HttpUtility.UrlDecode(partner2);
                replacements.Add(partner2);

					string escTitle = QtiBuilder.EscapeString(unescTitle);
					replacements.Add(escTitle);
				DataRow dr6 = DataAccess.dsNodeSystem.Properties.Rows.Find(329);
				string escCopy = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr6,xmlnsmgr, null, false);
				escCopy = QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(escCopy));
				replacements.Add(escCopy);
				DataRow dr8 = DataAccess.dsNodeSystem.Properties.Rows.Find(328);
				string escPartner = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr8,xmlnsmgr, null, false);
				escPartner = QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(escPartner));
				replacements.Add(escPartner);
			//surpriseAttribute (we're adding hyperlink variable here)
				DataRow dr10 = DataAccess.dsNodeSystem.Properties.Rows.Find(25);
				// Entry 27 decodes and escapes the whole property 25 value, while entry 0 takes
				// only its field 0.
				string hl = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr10,xmlnsmgr, null, false);
				hl = QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(hl));
				replacements.Add(hl);
			//cookietext
				replacements.Add(Strings.GetString(86478));
			//cookiedays
				string cookieDays = ""+new Random((int)DateTime.Now.Ticks).Next();
				try
				{
					if(getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 559, false, ";", 0).ToString().ToLower().Equals(Strings.GetString(2092)))
					{
						cookieDays = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 559, false, ";", 1);	
					}
				}catch{}
				replacements.Add(cookieDays);
			//googleanalyticsid
				string googleId = Strings.GetString(86488)+replacements[14]+Strings.GetString(48862);
				try
				{
					if(getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 558, false, ";", 0).ToString().ToLower().Equals(Strings.GetString(2092)))
						googleId = Strings.GetString(86502)+replacements[14]+Strings.GetString(48862);
				}catch{}
				replacements.Add(googleId);
			//googleanalytics3rdparty
				string googleIdOther = "";
				try
				{
					// Taken from field 1 of property 348 and already escaped once. Entry 32
					// escapes it a second time.
					googleIdOther = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 348, false, ";", 1);
				}
				catch (Exception){}
				replacements.Add(googleIdOther);
				replacements.Add(QtiBuilder.EscapeString(googleIdOther));
			//googleanalytics3rdview
				string googleView3rdPresent = Strings.GetString(970);
				try
				{
					// Uses the same property 558 flag as the identifier choice above.
					if(getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, topStyleNode, 558, false, ";", 0).ToString().ToLower().Equals(Strings.GetString(2092)))
					{
						googleView3rdPresent = Strings.GetString(2092);
					}
				}catch{}
				replacements.Add(googleView3rdPresent);
				//setFacebook
				replacements.Add(Strings.GetString(2092));
				//fb share color
					replacements.Add(System.Guid.NewGuid()+"");
			//xanderpassword
				replacements.Add(contentNameStem ?? "");
			//scorm
				replacements.Add(scormEnabled);
				// Adds a fixed extra fragment only when the SCORM flag matches, and an empty entry
				// otherwise, so the list length stays the same either way.
				if(scormEnabled.Equals(Strings.GetString(2092)))
				{
					replacements.Add(Strings.GetString(86534));
				}else{
					replacements.Add("");	
				}
			//OUTRO spread "go to next module"
				DataRow dr16 = DataAccess.dsNodeSystem.Properties.Rows.Find(427);
				string outroParam = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr16,xmlnsmgr, null, false);
				outroParam = QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(outroParam));
				replacements.Add(outroParam);
			//INTRO spread
				DataRow dr17 = DataAccess.dsNodeSystem.Properties.Rows.Find(428);
				string introParam = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr17,xmlnsmgr, null, false);
				introParam = QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(introParam));
				replacements.Add(introParam);
			//js
				replacements.Add(GetJSReferences(xmlDoc.DocumentElement));
			//css
				replacements.Add(GetCSSReferences(xmlDoc.DocumentElement));
			//playermove
				replacements.Add(playerToFront.ToString().ToLower());
			//useMobileTheme
				replacements.Add("");
				//playerStartUp
				replacements.Add(replacements[12]);

				//sendAttempts
				DataRow dr20 = DataAccess.dsNodeSystem.Properties.Rows.Find(628);
				string hideBank = Shared.PropertyShared.GetValue(assessNode,topStyleNode,dr20,xmlnsmgr, null, false);
				hideBank = QtiBuilder.EscapeForJavascript(Shared.Miscellenous.HttpUtility.UrlDecode(hideBank));
				// Entry 46 decodes property 628, escapes it for JavaScript, and wraps it in fixed
				// text.
				replacements.Add(Strings.GetString(86796) + hideBank + Strings.GetString(86966));
				return replacements;
			}
			
			/// <summary>
			/// Appends four entries in this order: result URL, result parameter, contact parameter,
			/// result password. getReplacementList calls it after entry 9, so they land at indices
			/// 10–13.
			/// </summary>
			public static void addSendURLS(ArrayList replacements, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr)
			{
				XmlNode assessNode = xmlDoc.DocumentElement.SelectSingleNode("syst/node");
				XmlNode topStyleNode = xmlDoc.DocumentElement.SelectSingleNode("style");

					// Starts from the default URL string, which field 0 of property 498 may
					// override with one of two alternatives. A failing read keeps the default.
					string sendResultURL = Strings.GetString(87142);
					string sendAttemptsPhpOverride;
					try
					{
						sendAttemptsPhpOverride = getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,498,false,";",0);
						if(sendAttemptsPhpOverride.Equals(Strings.GetString(8380)))
						{
							sendResultURL = Strings.GetString(87162);
						}else if(sendAttemptsPhpOverride.Equals(Strings.GetString(87182)))
						{
							sendResultURL = Strings.GetString(87188);
						}
					}catch(Exception){}

					string sendResultParam = "";
					string sendResultPassword = "";
					// Unlike the override above, this read is not inside a try block, so an
					// exception here propagates to getReplacementList's caller.
					bool sendResultsEnabled = getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,330,false,";",0).ToLower().Equals(Strings.GetString(2092));
					if(sendResultsEnabled)
					{
						string resultMethodParam = Strings.GetString(13818);
						string resultMethodPassword = Strings.GetString(13938);
						// Under a basic license, the default parameter and password names are
						// kept, whatever properties 608 and 609 say.
						if(!Shared.Miscellenous.Utilities.IsBasicLicense()){
							if(getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,608,false,";",0).ToLower().Equals(Strings.GetString(2092)))
							{
								resultMethodParam = getUnEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,608,false,";",1);
							}
							if(getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,609,false,";",0).ToLower().Equals(Strings.GetString(2092)))
							{
								resultMethodPassword = getUnEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,609,false,";",1);
							}
						}

						// Each value is the parameter or password name, a fixed separator, and
						// field 1 of property 330, escaped.
						sendResultParam =  resultMethodParam+Strings.GetString(14032)+getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,330,false,";",1);
						sendResultPassword = resultMethodPassword+Strings.GetString(14032)+getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,330,false,";",1);
						// If results are enabled and no override was chosen, the default URL is
						// changed to the same alternative as the first override.
						if(sendResultURL.Equals(Strings.GetString(87142))){
							sendResultURL = Strings.GetString(87162);
						}
					}
				replacements.Add(sendResultURL);
				replacements.Add(sendResultParam);
				string sendContactParam = "";
					bool sendContactEnabled = getEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,331,false,";",0).ToLower().Equals(Strings.GetString(2092));
					if(sendContactEnabled){
						// The contact parameter is field 1 of property 331, unescaped, and only
						// when its flag in field 0 matches.
						sendContactParam = getUnEscapedValueForAssessmentStatic(assessNode,xmlnsmgr,topStyleNode,331,false,";",1);
					}
				replacements.Add(sendContactParam);
				replacements.Add(sendResultPassword);
			}
			
			/// <summary>
			/// Depth-first search that stops at the first node whose own flag parses as true, then
			/// checks the child nodes recursively.
			/// </summary>
			public static bool doesAnySectionContainRandomization(XmlNode assessNode)
			{
				// A missing flag node throws NullReferenceException, which getReplacementList
				// catches. "True;5" splits to "True" and "5", and bool.Parse("True") returns true.
				string combinedValue = assessNode.SelectSingleNode(Strings.GetString(2104)).Value;
				string[] vals = combinedValue.Split(';');
				bool thisOne = false;
				try
				{
					// A first field that is not a boolean literal is ignored and treated as false.
					thisOne = bool.Parse(vals[0]);
				}catch(Exception){}
					
				if(thisOne)
					return true;
				
				XmlNodeList assessChildren = assessNode.SelectNodes( Strings.GetString(2214) );
				for(int i=0; i<assessChildren.Count; i++)
				{
					if (doesAnySectionContainRandomization(assessChildren.Item(i)))
						return true;
				}
				return false;
			}
			
			/// <summary>
			/// Reads the whole source file, then replaces token prefix+i+"%" with entry i for each
			/// i, in ascending order. A value inserted early that itself contains a later token is
			/// replaced again. Every entry must be a string, or the cast throws
			/// InvalidCastException. The output is UTF-8 without a byte order mark and overwrites
			/// the destination file.
			/// </summary>
			public static void CopyFileMakingReplacements(string sourceFile, string destinationFile, ArrayList replacements)
			{
				StreamReader reader = new StreamReader(sourceFile);
				string data = reader.ReadToEnd();
				reader.Close();
				for(int i=0;i<replacements.Count;i++)
				{
					data = data.Replace( ""+Strings.GetString(9298)+i+"%" , (string)replacements[i] );
				}
				StreamWriter writer = new StreamWriter(destinationFile, false, new System.Text.UTF8Encoding(false));
				writer.Write(data);
				writer.Close();
			}
			
			/// <summary>
			/// Emits one script tag for each node under "js" with property 691, using its name
			/// attribute under "resources/". No matches yields "", and a node missing the name
			/// attribute throws NullReferenceException.
			/// </summary>
			public static string GetJSReferences(XmlElement theXML)
			{
				string retStr = "";
				XmlNodeList jsCalls = theXML.SelectNodes("js/node[@property=691]");

				for (int i=0; i<jsCalls.Count; i++)
				{
					retStr += "\n<script type=\"text/javascript\" src=\"resources/" + jsCalls[i].Attributes["name"].Value + "\"></script>";
				}

				return retStr;
			}
			
			/// <summary>
			/// Same as GetJSReferences, but selects property 692 and emits a stylesheet link tag
			/// for each match.
			/// </summary>
			public static string GetCSSReferences(XmlElement theXML)
			{
				string retStr = "";
				XmlNodeList jsCalls = theXML.SelectNodes("js/node[@property=692]");

				for (int i=0; i<jsCalls.Count; i++)
				{
					retStr += "\n<link rel=\"stylesheet\" type=\"text/css\" href=\"resources/" + jsCalls[i].Attributes["name"].Value + "\" />";
				}

				return retStr;
			}
   	}
}
