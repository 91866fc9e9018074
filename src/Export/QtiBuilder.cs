/*
 * Turns an in-memory question document into one output file. It fills text templates recursively
 * from the header node down, and wraps the result as HTML, a bare fragment or an XML file. Build
 * sets up state, may add a temporary Hint variable to the header, writes the template output and
 * removes that variable again. For XML outputs it then reloads the file and rewrites
 * stringIdentifier attributes from ValueCache. ExpandNode resolves "**name**" placeholders in each
 * node type's template against that node's child variables. ApplyTransforms then runs a
 * type-specific formatter and the %DATE%/%GUID% substitutions.
 */
using System.Xml;
using System.ComponentModel;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Resources;
using Shared;
using Shared.Miscellenous;
using System.Windows.Forms;
using FlashMod;
using Licensing;
namespace Export
{
	[LicenseProvider(typeof(ProtectedLicenseProvider))]
	public partial class QtiBuilder
	{
		/// <summary>
		/// Shared by every instance; the static constructor resets it to false.
		/// </summary>
		public static bool alwaysSendResults;
		public static System.Random rand;
		private XmlDocument xmlDocument;
		private ResourceManager stringResources; 		
		private XmlTextWriter writer;
		private XmlNamespaceManager namespaceManager;
		private BuildType buildType;
		private string outputPath;
		private string auxiliaryText;
		private string labelPrefix;
		private string labelSuffix;
		/// <summary>
		/// The Hint variable that CheckBackgroundNode added for the current Build; it is non-null
		/// only while that node is in the document.
		/// </summary>
		private XmlNode backgroundNode;
		/// <summary>
		/// Static map of substrings to replacements, filled once by InitializeEscapeMap and applied
		/// by EscapeString.
		/// </summary>
		private static Hashtable escapeMap;
		private ICompilationStatusHandler statusHandler;
        private bool ignoreNodes;
		/// <summary>
		/// Text that is put in place of a "**commaSepList**" placeholder and cleared as soon as it
		/// has been used.
		/// </summary>
		private string output;
		private string outputBuffer;
		private string ScriptOutput;
		private bool encodeValues;
		private bool isLoaded;
		private int DisplayOrder;
		private int index;
		private string firstOption;
		private string labelText;
		private string thirdOption;
		private string fourthOption;
		private string fifthOption;
		private bool appendSpacer;
		public bool requiresMathJax;
		public bool requiresMediaElement;
		private System.Collections.ArrayList HeadElements;
		private bool isQuestionWriterTracker;
		private bool IsBulkFormat;
		private bool IsInlineFormat;
		private bool EscapeValues;
		private bool IsMultipleFormat;
		private bool IsAppendedOutput;
		private string headerText;
		private string footerText;
		private string bodyText;
		private string BaseTemplate;
        /// <summary>
        /// Maps identifier values to replacement values when the written XML is post-processed in
        /// MapAttributeValues.
        /// </summary>
        private Hashtable ValueCache;
		private static int instanceCount;
		private static bool hasPendingItems;
		public bool onlyShowFeedbackForIncorrectAnswers;
		private string ItemMarkup;
		private string ResponseMarkup;
		private string ResponseValues;
		private string FeedbackMarkup;
		private string FeedbackScript;
		private string AnswerMarkup;
		private int RetryCount;
		private System.Collections.ArrayList SeenIdentifiers;

        static QtiBuilder()
        {
            // Runs before any other static member of the type is used, so a failed license check
            // stops the class from being used at all.
            LicenseManager.Validate(typeof(QtiBuilder));
            QtiBuilder.alwaysSendResults = false;
			instanceCount = 0;
			hasPendingItems = false;
			escapeMap = new Hashtable();
			InitializeEscapeMap();
		}

        public bool IgnoredNodes
        {
            get { return ignoreNodes; }
            set { ignoreNodes = value; }
        }

		private static void InitializeEscapeMap()
		{
			escapeMap.Add("'", "&apos;");
			escapeMap.Add("ESCAPE_KEY_2", "ESCAPE_VALUE_2");
			escapeMap.Add("\"", "ESCAPE_VALUE_3");
			escapeMap.Add("\\", "ESCAPE_VALUE_4");
			escapeMap.Add("**", "ESCAPE_VALUE_5");
		}

		/// <summary>
		/// Turns every character above 127 into a decimal numeric character reference and keeps
		/// ASCII as it is, e.g. "é" (233) becomes "&amp;#233;".
		/// </summary>
		public static string PVEscape(string target)
		{
			char[] charr = null;
			charr = target.ToCharArray();
			string s = "";
			for (int i = 0; i < charr.Length; i++)
			{
				if (charr[i] > 127)
					s += "&#" + (int)charr[i] + ";";
				else
				{
					s += charr[i];
				}
			}
			return s;
		}

		public static string EscapeString(string target)
		{
			StringBuilder builder = new StringBuilder(target);
			builder.Replace("\\", "\\\\");
			// Hashtable enumeration order is not defined, so the order of these replacements must
			// not matter.
			foreach (string toEscape in escapeMap.Keys)
			{
				builder.Replace(toEscape, escapeMap[toEscape].ToString());
			}
			return builder.ToString();
		}

		public static string EscapeScoreIdentifier(string target)
		{
			StringBuilder builder = new StringBuilder(target);
			// Dots are removed before attribute escaping, e.g. "score.1" becomes "score1".
			builder.Replace(".", "");
			return EscapeAttribute(builder.ToString());
		}

        public static string EscapeAttribute(string target)
        {
            StringBuilder builder = new StringBuilder(target);
            // Backslashes are doubled first, so that later replacements are not changed by this
            // step.
            builder.Replace("\\", "\\\\");
            builder.Replace("\"", "&quot;");
            builder.Replace("'", "&apos;");
            return builder.ToString();
        }

        public static string EscapeForJavascript(string target)
        {
            StringBuilder builder = new StringBuilder(target);
            // Doubling backslashes before escaping quotes keeps the backslash added for each quote
            // from being doubled too, e.g. a"b\ becomes a\"b\\.
            builder.Replace("\\", "\\\\");
            builder.Replace("\"", "\\\"");
            return builder.ToString();
        }		

		public void Build(
			BuildType buildType, 
			string returnType,
			ArrayList jsIncludes, 
			bool isQuestionWriterTracker)
		{
			this.isQuestionWriterTracker = isQuestionWriterTracker;

			// A null include list is replaced by a new empty list; otherwise the caller's list is
			// kept and shared, not copied.
			if (jsIncludes == null)
				this.HeadElements = new ArrayList();
			else
				this.HeadElements = jsIncludes;

			try
			{
				// This must run before the output is built, so that the header template can find a
				// Hint variable.
				CheckBackgroundNode();

				// Creates or overwrites the file at outputPath.
				writer = new XmlTextWriter(outputPath, Encoding.UTF8);

				if (returnType.Equals("HTML"))
				{
					// The prefix and postfix files are read from a QuestionExporter folder next to
					// the output file.
					StreamReader reader = new StreamReader(Path.GetDirectoryName(outputPath) + @"\QuestionExporter\Html_prefix.txt");
					string prefix = reader.ReadToEnd();
					reader.Close();
					writer.WriteRaw(prefix);
				}
				else if(!returnType.Equals("UI") && !returnType.Equals("UIWIews"))
				{
					writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
				}
				
				XmlNode rubrik = xmlDocument.DocumentElement.SelectSingleNode("header");
				string buger = BuildPageOutput(rubrik, returnType);
				writer.WriteRaw(buger);
				if (returnType.Equals("HTML"))
				{
					StreamReader reader = new StreamReader(Path.GetDirectoryName(outputPath) + @"\QuestionExporter\Html_postfix.txt");
					string postfix = reader.ReadToEnd();
					reader.Close();
					writer.WriteRaw(postfix);

				}
			}
			catch (Exception e)
			{
				MessageBox.Show(Messages.GetString("ErrorWhileExporting"));
				Messages.ThrowGeneralError(e, null);
			}
			finally
			{
				//remove backgroundNode if it was added
				if (backgroundNode != null)
				{
					// Removing the temporary Hint variable here, even when an error occurred,
					// leaves xmlDocument as it was before Build.
					backgroundNode.ParentNode.RemoveChild(backgroundNode);
					backgroundNode = null;
				}
				if (writer != null)
					writer.Close();
			}
			if (!returnType.Equals("HTML") && !returnType.Equals("UI") && !returnType.Equals("UIWIews"))
			{
				XmlDocument xml = new XmlDocument();
				// With no resolver, loading the file does not fetch any external DTDs or entities.
				xml.XmlResolver = null;
				xml.Load(outputPath);
				// After the declaration written above, LastChild is the root element of the
				// reloaded file.
				MapAttributeValues(xml.LastChild);
				xml.Save(outputPath);
			}
		}

		/// <summary>
		/// Walks the tree depth first and gives each d:stringIdentifier element the ValueCache
		/// entry for its current Identifier; the children of such elements are not visited.
		/// </summary>
		private void MapAttributeValues(XmlNode node)
		{
			XmlNodeList nodes = node.ChildNodes;
			for (int i = 0; i < nodes.Count; i++)
			{
				try
				{
					if (nodes[i].Name.Equals("d:stringIdentifier"))
					{
						nodes[i].Attributes["Identifier"].Value = (string)ValueCache[nodes[i].Attributes["Identifier"].Value];
					}
					else
						MapAttributeValues(nodes[i]);
				}
				catch (Exception) { }
			}
		}

		public void CheckBackgroundNode()
		{
			XmlNode rubrik = xmlDocument.DocumentElement.SelectSingleNode("header");
			// Only header/variable children are checked for a Hint type; the new node goes under
			// header/variables.
			if (rubrik.SelectSingleNode(string.Format("{0}[@Type = '{1}']", "variable", "Hint")) == null)
			{
				// The new identifier is the header Identifier plus one more than the number of
				// existing variables, e.g. "Q1" with 3 variables gives "Q1_4".
				string newStringId = rubrik.Attributes["Identifier"].Value + "_" + (rubrik.SelectSingleNode("variables").ChildNodes.Count + 1);
				backgroundNode = NodeShared.CreateNewNode(xmlDocument, newStringId, "variable", "Hint");
				rubrik.SelectSingleNode("variables").AppendChild(backgroundNode);
			}
		}

		/// <summary>
		/// Fills the resource template for the node's Type. Each pass finds one "**name**"
		/// placeholder, replaces every occurrence of it, and scans again from the start. The result
		/// is then passed through ApplyTransforms.
		/// </summary>
		private string ExpandNode(XmlNode node, int index)
		{
			string qtiType = node.Attributes["Type"].Value;
			string str = stringResources.GetString(qtiType);
			// Holds variable types already emitted, so that the childrenOfCategoryType Setting
			// catch-all leaves them out; the order of placeholders in a template therefore
			// matters.
			ArrayList done = new ArrayList(5);

			if (buildType == BuildType.QtiExport)
			{
				if (qtiType == "StringIdentifier")
				{
					done.AddRange(new string[] {"Hint","Description","Task","Setting"});
				}
				else if (qtiType == "Title")
				{
					done.Add("Hint");
				}
			}
			while (str != null && str.Length >= 1)
			{
				int i = 0;
				i = str.IndexOf("**", i);
				// A run of three stars is not treated as a placeholder start and is skipped.
				while (str[i + 1] == '*' && str[i + 2] == '*')
				{
					i += 3;
					if (i >= str.Length)
					{
						i = -1;
						break;
					}
					i = str.IndexOf("**", i);
					if (i == -1)
						break;
				}
				if (i == -1)
					break;

				int startPos = 0;
				startPos = str.IndexOf("*", i);
				if (startPos == -1)
					startPos = str.IndexOf("**", i);
				// In "<a>**Title**</a>", i and startPos are 3 and the next "**" is at 10, so the
				// expression is the 5 characters "Title".
				string expression = str.Substring(startPos + 2, str.IndexOf("**", startPos + 2) - startPos - 2);
				if (expression.IndexOf("commaSepList") != -1)
				{
					str = str.Replace(String.Format("**{0}**", "commaSepList"), output);
					output = "";
					continue;
				}
				else if (expression.IndexOf("childrenOfCategoryType") != -1)
				{
					StringBuilder childrenOutput = new StringBuilder();
					string innerCat = (expression.Substring("childrenOfCategoryType".Length));
					// For Setting, every child of "variables" not yet in done is expanded with its
					// own position as the index.
					if (innerCat == Shared.QtiNodeTypes.Setting)
					{
						XmlNodeList childList = (node.SelectSingleNode("variables").ChildNodes);
						for (int idx = 0; idx < childList.Count; idx++)
						{
							if (!done.Contains(childList[idx].Attributes["Type"].Value))
								childrenOutput.Append(ExpandNode(childList[idx], idx));
						}
						str = str.Replace(String.Format("**{0}**", "childrenOfCategoryType" + innerCat), childrenOutput.ToString());
					}
					else
					{
						XmlNodeList childList = node.SelectNodes(string.Format("{0}[@Type = '{1}']", "variable", innerCat));
						for (int idx = 0; idx < childList.Count; idx++)
						{
							childrenOutput.Append(ExpandNode(childList[idx], idx));
						}
						str = str.Replace(String.Format("**{0}**", "childrenOfCategoryType" + innerCat), childrenOutput.ToString());
					}
					continue;
				}
				else if (expression.IndexOf("$") != -1)
				{
					StringBuilder childrenOutput = new StringBuilder();
					// Everything after the first character is taken as the variable type; that
					// type is then marked as done.
					string innerCat = expression.Substring(1);
					done.Add(innerCat);
					XmlNodeList childList = node.SelectNodes(string.Format("{0}[@Type = '{1}']", "variable", innerCat));
					for (int idx = 0; idx < childList.Count; idx++)
					{
						childrenOutput.Append(ExpandNode(childList[idx], idx));
					}
					str = str.Replace(String.Format("**{0}**", "$" + innerCat), childrenOutput.ToString());
					continue;
				}
				XmlNode innerNode = node.SelectSingleNode(string.Format("{0}[@Type = '{1}']", "variable", expression));
				if (innerNode != null)
				{
					str = str.Replace(String.Format("**{0}**", expression), ExpandNode(innerNode, 0));
				}
				else
				{
					// A placeholder whose variable is missing is removed, so it does not match
					// again on the next pass.
					str = str.Replace(String.Format("**{0}**", expression), "");
				}
				done.Add(expression);
			}
			ApplyTransforms(node, ref str, index);
			// An empty result, but not a null template, is reported through the status handler.
			if (str != null && str.Length < 1)
			{
				SendStatusMessage(node, null);
			}
			
			return str;
		}

        private void ApplyTransforms(XmlNode node, ref string str, int index)
        {
			string qtiType;
			if ((qtiType = node.Attributes["Type"].Value) != null)
			{
				// Hands the template to the formatter for this node type; types not listed keep
				// their expanded text.
				switch (qtiType)
				{
					case "StringIdentifier":
						FormatTimedItem(node, ref str);
						break;
					case "Title":
						FormatRepeatItem(node, ref str);
						break;
					case "RichText":
						FormatSelectionItem(node, ref str);
						break;
					case "Description":
						FormatLinkedItem(node, ref str);
						break;
					case "Task":
						FormatFieldWithPath(node, ref str);
						break;
					case "Setting":
						FormatFieldWithDetail(node, ref str);
						break;
					case "Hint":
						ReplaceSeparatedSegments(node, ref str);
						break;
					case "FixedField":
					case "SortableField":
						FormatEscapedValue(node, ref str);
						break;
					case "FreeTextField":
						FormatOptionalBlock(node, ref str);
						break;
					case "ObjectListField":
						FormatExtendedBlock(node, ref str);
						break;
					case "ObjectField":
						FillIdentityTemplate(node, ref str);
						break;
					case "ObjectInstance":
						FillNameTemplate(node, ref str);
						break;
					case "ImageInstance":
					case "AudioInstance":
					case "VideoInstance":
						FormatStatusLine(node, ref str);
						break;
					case "ImageOption":
						FillChoiceTemplate(node, ref str, true);
						break;
					case "ImageTopLinkOption":
						FillChoiceTemplate(node, ref str, false);
						break;
					case "ImageBottomLinkOption":
						FillBoolTemplate(node, ref str);
						break;
					case "AssociateOption":
						FillFullTemplate(node, ref str);
						break;
					case "GroupValueOption":
						FillSimpleTemplate(node, ref str);
						break;
					case "GroupNameOption":
						FillResponseTemplate(node, ref str);
						break;
					case "NumberLineValueOption":
						FillActionTemplate(node, ref str);
						break;
					case "SummarizeOption":
						FormatCheckAnswer(node, ref str);
						break;
					case "TextWithAdjustableMidSection":
						FormatUnitValue(node, ref str);
						break;
					case "MediaPlayerOption":
						FormatFileReference(node, ref str);
						break;
					case "TimeLineVideoPlayerOption":
						FormatActionLink(node, ref str);
						break;
					case "Category":
						FormatIdentName(node, ref str);
						break;
				}
			}
            //do var substitutions
            try
            {
                // StringIdentifier templates keep their %DATE% and %GUID% markers; exceptions
                // here, such as a null string, are swallowed and str is left as it was.
                if (node.Attributes["Type"].Value != "StringIdentifier")
                {
                    str = str.Replace("%" + "DATE" + "%", Interpreter.getGUID()).Replace("%" + "GUID" + "%", Interpreter.subForGuid());
                }
            }
            catch{}
        }
	}

}
