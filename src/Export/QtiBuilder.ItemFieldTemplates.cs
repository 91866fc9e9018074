/*
 * Fills item-level QTI template strings in place. Each method that takes a node and a template by
 * ref reads property values through the Properties table (Rows.Find by property id) and
 * PropertyShared.GetValue against the first tns:Metadata node, escapes them, and writes the
 * template back through String.Format. The placeholder indices in a template must match the
 * argument list of the method that fills it, since String.Format throws when a placeholder index
 * is higher than the last argument supplied. ParseDurationSeconds is shared by three of the
 * methods to turn a stored 'flag;amount;unit' duration into an itemTemplate element. Some methods
 * blank the template, or cut delimited segments out of it, before formatting.
 */
namespace Export {
	using System;
	using System.Data;
	using System.Xml;
	using Shared;
	using Shared.DAL;
	using Shared.Dynamics;
	using System.ServiceModel.Syndication;

	public partial class QtiBuilder {

		/// <summary>
		/// Fills a twelve-slot template: {0} and {3} both get the concept text, {2} is the NodeId
		/// (strTaskType is empty), and {5} is an itemTemplate element only when the duration from
		/// property 226 comes to more than zero seconds. {6} and {7} are the response cardinality
		/// and base type, and {8} through {11} are filled with empty strings.
		/// </summary>
		private void FormatTimedItem(global::System.Xml.XmlNode node, ref string strResult) {
			XmlNode oreNode = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			string identifier = node.Attributes["NodeId"].Value;
			string strConcept = Escape(oreNode, 25, false, ";", 0);
			string strRespCardinality = Escape(oreNode, 33, true);
			string strRespBaseType = Escape(oreNode, 32, true);

			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(226);
			string strLocalDuration = PropertyShared.GetValue(node, oreNode, dr, this.namespaceManager, null, false);
			// A missing or disabled duration gives -1, which leaves the itemTemplate slot empty
			// below.
			int durTotal = ParseDurationSeconds(strLocalDuration);
			string strRespID = "";
			string strFieldTitle = "";
			string strDriver = "";
			string strToolType = "";
			string strTaskType = "";

			strResult = String.Format(strResult, strConcept, this.labelSuffix, identifier + strTaskType, strConcept, this.labelPrefix, 
				(durTotal > 0) ? String.Format("<itemTemplate>{0}</itemTemplate>", durTotal) : ""
				, strRespCardinality, strRespBaseType, strFieldTitle, strDriver, strToolType, strRespID);
		}

		/// <summary>
		/// Reads a duration stored as 'flag;amount;unit' and returns whole seconds. It returns -1
		/// for null or empty input, a false flag or an empty amount, and 60 when the amount does
		/// not parse. Example: 'true;1.5;m' gives 1.5 * 60 = 90.
		/// </summary>
		private int ParseDurationSeconds(string strResult) {
			int result = -1;
			if(strResult != null && strResult.Length > 0) {
				string[] pair = strResult.Split(';');
				// Boolean.Parse throws on text other than true or false, and a value with fewer
				// than two fields throws on pair[1]. Neither throw is inside the try, so the
				// exception reaches the caller.
				if(!Boolean.Parse(pair[0]) || pair[1].Length < 1) { return -1; }
				// Unit h, m or s maps to 3600, 60 or 1. Any other unit gives 0, so the result is 0
				// and callers emit no itemTemplate. The outer flag test is always true here
				// because a false flag has already returned.
				int convertToSeconds = (Boolean.Parse(pair[0])) ? (pair[2] == "h") ? 3600 : (pair[2] == "m") ? 60 : (pair[2] == "s") ? 1 : 0 : 0;
				// The cast truncates toward zero, so 'true;0.5;s' yields 0.
				try { result = (int)(Double.Parse(pair[1]) * convertToSeconds); }
				catch(Exception) { return 60; }
			}
			return result;
		}

		/// <summary>
		/// Fills {0} with an identifier name built from title and NodeId, {1} with the title, {2}
		/// with the NodeId, {3} with the optional itemTemplate from property 264, and {4} with an
		/// optional MAXSCORE outcome declaration.
		/// </summary>
		private void FormatRepeatItem(global::System.Xml.XmlNode node, ref string strResult) {

			XmlNode rose = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			string strNodeID = node.Attributes["NodeId"].Value;
			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(107);
			string strTitle = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			strTitle = EscapeString(strTitle);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(264);
			string strLocalDuration = PropertyShared.GetValue(node, rose, dr, this.namespaceManager, null, false);
			int durTotal = ParseDurationSeconds(strLocalDuration);
			int trueMaxScore = -1;
			// Property 412 is read as 'flag;score', and only a case-insensitive 'true' flag with
			// an integer score sets trueMaxScore. Example: 'True;10' declares MAXSCORE with
			// default 10. Any exception, such as a missing second field or a non-integer score,
			// leaves it at -1 and the declaration is omitted.
			try {
                dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(412);
                string value = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
                string[] rubricFormat = value.Split(";".ToCharArray());
                if (rubricFormat[0] != null && rubricFormat[0].ToLower().Equals("true")) {
                    trueMaxScore = System.Convert.ToInt32(rubricFormat[1]);
                    }
				}
			catch {} // If anything goes wrong just quit.
            strResult = String.Format(strResult
				, DynamicContent.GetIdentName(strTitle, strNodeID)
				, strTitle
				, strNodeID
				, (durTotal > 0) ? String.Format("<itemTemplate>{0}</itemTemplate>", durTotal) : ""
				, (trueMaxScore > -1) ? "<outcomeDeclaration cardinality=\"single\" baseType=\"float\" identifier=\"MAXSCORE\"><defaultValue><value>" + trueMaxScore + "</value></defaultValue></outcomeDeclaration>" : "");
		}

		/// <summary>
		/// Fills {0} with the identifier name, {1} with the title from property 110, {2} with the
		/// NodeId and {3} with the optional itemTemplate from property 263.
		/// </summary>
		private void FormatSelectionItem(global::System.Xml.XmlNode node, ref string strResult) {

			XmlNode parent = node.FirstChild;
			// When the node's first child holds exactly one child and that child has NodeTypeId
			// 15, the case title heading is cut out of the template before formatting.
			if(parent.ChildNodes.Count == 1 && parent.FirstChild.Attributes["NodeTypeId"].Value == "15") {
				string scase = "<p>个</p>";
				int start = strResult.IndexOf(String.Format("<h1 class=\"caseTitle\">{0}", scase));
				int end = strResult.IndexOf(String.Format("{0}</h1>", scase));
				if(start != -1 && end != -1) {
					// The cut runs from the heading start through the closing tag: the added 5 is
					// the length of '</h1>'. It happens only when both the opening and the closing
					// marker are found.
					strResult = strResult.Substring(0, start) + strResult.Substring((end+scase.Length+5));
				}
			}
			XmlNode rose = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			string nodeID = node.Attributes["NodeId"].Value;
			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(110);
			string title = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			title = EscapeString(title);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(263);
			string duration = PropertyShared.GetValue(node, rose, dr, this.namespaceManager, null, false);
			int durTotal = ParseDurationSeconds(duration);

			strResult = String.Format(strResult
				, DynamicContent.GetIdentName(title, nodeID)
				, title
				, nodeID
				, (durTotal > 0) ? String.Format("<itemTemplate>{0}</itemTemplate>", durTotal) : "");
		}

		/// <summary>
		/// Fills {0} with the NodeId, {1} with the title from property 223, {2} with property 33
		/// and {3} with property 32. Each value is read with the metadata node in both node
		/// arguments and a final true argument, so the node passed in contributes only its NodeId.
		/// </summary>
		private void FormatLinkedItem(global::System.Xml.XmlNode node, ref string strResult) {

			string nodeId = node.Attributes["NodeId"].Value;

			XmlNode dice = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			XmlNode rose = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");

			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(223);
			string title = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);
			title = EscapeString(title);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(33);
			string audience = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(32);
			string processPoints = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);

			strResult = String.Format(strResult, nodeId, title, audience, processPoints);
		}

		/// <summary>
		/// Same four values as FormatLinkedItem, plus {4} from Escape on property 330 of the
		/// metadata node.
		/// </summary>
		private void FormatFieldWithPath(global::System.Xml.XmlNode node, ref string strResult) {

			string nodeId = node.Attributes["NodeId"].Value;

			XmlNode dice, rose;

			rose = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");

			dice = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(223);
			string title = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);
			title = EscapeString(title);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(33);
			string audience = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(32);
			string processPoints = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);

			string strDuration = Escape(rose, 330, false, ";", 0);

			strResult = String.Format(strResult, nodeId, title, audience, processPoints, strDuration);
		}

		/// <summary>
		/// Identical to FormatFieldWithPath, except that {4} comes from property 331.
		/// </summary>
		private void FormatFieldWithDetail(global::System.Xml.XmlNode node, ref string strResult) {

			string nodeId = node.Attributes["NodeId"].Value;

			XmlNode dice, rose;

			rose = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");

			dice = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(223);
			string title = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);
			title = EscapeString(title);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(33);
			string audience = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(32);
			string processPoints = PropertyShared.GetValue(dice, rose, dr, namespaceManager, null, true);

			string strDuration = Escape(rose, 331, false, ";", 0);

			strResult = String.Format(strResult, nodeId, title, audience, processPoints, strDuration);
		}

		/// <summary>
		/// Expects a template with at least three '|' delimiters and keeps one of two segments,
		/// depending on whether the node's grandparent has NodeType 'testlet'.
		/// </summary>
		private void ReplaceSeparatedSegments(global::System.Xml.XmlNode node, ref string strResult) {

			XmlNode rose, wayfarer;
			wayfarer = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			rose = xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(222);
			string title = PropertyShared.GetValue(wayfarer, rose, dr, namespaceManager, null, true);
			title = EscapeString(title);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(33);   
			string audience = PropertyShared.GetValue(wayfarer, rose, dr, namespaceManager, null, true);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(32);    
			string processingIdentity = PropertyShared.GetValue(wayfarer, rose, dr, namespaceManager, null, true);

			string caseHistory = "";
			string nodeId = node.Attributes["NodeId"].Value;

			int first = strResult.IndexOf("|");
			int second = strResult.IndexOf("|", first + 1);
			int third = strResult.IndexOf("|", second + 1);

			// Testlet case: the text from the second through the third '|' is removed, then every
			// remaining '|' becomes a space, and {0} to {4} get NodeId, title, audience,
			// processing identity and an empty case history. Example: 'A|B|C|D' becomes 'A BD'.
			if(node.ParentNode.ParentNode.Attributes["NodeType"].Value == "testlet") {
				// String.Replace removes every occurrence of the extracted substring, not only the
				// one at this position.
				strResult = strResult.Replace(strResult.Substring(second, third - second + 1), "");
				strResult = strResult.Replace(strResult[first], ' ');
				strResult = String.Format(strResult, nodeId, title, audience, processingIdentity, caseHistory);
				return;
			}

			// Other case: every '|' becomes a space first, so the segment from the first through
			// the second delimiter is then matched with spaces at both ends and removed. The
			// template left may use only {0} (NodeId) and {1} (case history). Example: 'A|B|C|D'
			// becomes 'A B C D', then 'AC D'.
			strResult = strResult.Replace(strResult[third], ' ');
			strResult = strResult.Replace(strResult.Substring(first, second - first + 1), "");
			strResult = String.Format(strResult, nodeId, caseHistory);
		}
		/// <summary>
		/// Fills {0} with the NodeId and {1} with the body text, read from property 265 for
		/// NodeTypeId 15 and from property 309 otherwise.
		/// </summary>
		private void FormatEscapedValue(global::System.Xml.XmlNode node, ref string strResult) {
			string strNodeID = node.Attributes["NodeId"].Value;
			XmlNode rose = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");
			int propertyId = (Int32.Parse(node.Attributes["NodeTypeId"].Value) == 15) ? 265 : 309;
			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(propertyId);
			string strBody = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, true);
			// A body containing ';' is treated as 'text;flag': the part after the last ';' is
			// parsed as a link flag and stripped. Example: 'Intro;false' leaves 'Intro' with
			// hasLink false.
			if(strBody != null && strBody.IndexOf(';') != -1) {
				string chkHasLink = strBody.Substring(strBody.LastIndexOf(';') + 1);
				strBody = strBody.Substring(0, strBody.LastIndexOf(';'));
				bool hasLink = true;
				try { hasLink = Boolean.Parse(chkHasLink); }
				catch {
					// When the trailing part is not a boolean, the ';' belongs to the text, so the
					// full value is read again and handled as having a link. Example: 'a;b' stays
					// 'a;b'.
					strBody = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, true);
					hasLink = true;
				}
				// Only a false flag sends the text through EscapeQuotes, which also applies
				// EscapeString a second time.
				if(!hasLink) { strBody = EscapeQuotes(EscapeString(strBody)); }
				else { strBody = EscapeString(strBody); }
			}
			else {
				strBody = EscapeString(strBody);
			}
			strResult = String.Format(strResult, strNodeID, strBody);
		}
		/// <summary>
		/// Turns a licensed-content hyperlink into a plain one: the class becomes
		/// hyperlinkwithoutcitation and the licensedcontent( prefix and ') target="groupLicensed"'
		/// suffix are dropped, so href="licensedcontent(X) target="groupLicensed" becomes href="X".
		/// The result is then escaped.
		/// </summary>
		private string EscapeQuotes(string strBody) {
			strBody = strBody.Replace(@"class=""hyperlink"" href=""licensedcontent(", @"class=""hyperlinkwithoutcitation"" href=""");
			strBody = strBody.Replace(@") target=""groupLicensed""", @"""");
			strBody = EscapeString(strBody);
			return strBody;
		}
		/// <summary>
		/// Fills {0} with the NodeId, {1} with the escaped ids from property 118, {2} with a
		/// Scoring element, {3} with a performanceIdentifier element, {4} with property 186 and {5}
		/// with property 104.
		/// </summary>
		private void FormatOptionalBlock(global::System.Xml.XmlNode node, ref string strResult) {

			string nodeId = node.Attributes["NodeId"].Value;

			XmlNode rose = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");

			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(118);
			string objIds = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			objIds = EscapeString(objIds);

			// With no ids the whole block is dropped: the template becomes an empty string and
			// nothing else is read.
			if(objIds.Length < 1) {
				strResult = "";
				return;
			}

			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(228);
			string objRollups = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			if(objRollups != null && objRollups.Length > 0) {
				// Property 228 is split on ';', and its fourth and fifth fields become totalMarks
				// and selected. Example: 'a;b;c;20;5' gives selected="5" totalMarks="20". Fewer
				// than five fields throws IndexOutOfRangeException to the caller.
				string[] list = objRollups.Split(';');
                objRollups = "<Scoring priority=\"1\" selected=\"" + list[4] + "\" totalMarks=\"" + list[3] + "\"></Scoring>";
			}

			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(185);
			string performance = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			performance = EscapeString(performance);
			// The escaped value serves as both the address attribute and the element text.
			if(performance.Length > 0) {
				performance = String.Format("<performanceIdentifier address=\"{0}\">{0}</performanceIdentifier>", performance);
			}
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(186);
			string conditions = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(104);
			string observeTypes = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);

			strResult = String.Format(strResult, nodeId, objIds, objRollups, performance, conditions, observeTypes);
		}
		/// <summary>
		/// Counterpart of FormatOptionalBlock that takes its ids from property 123 and fills {0} to
		/// {7}: NodeId, ids, Scoring, a performanceIdentifier from property 188, escaped property
		/// 115, then properties 189, 105 and 337.
		/// </summary>
		private void FormatExtendedBlock(global::System.Xml.XmlNode node, ref string strResult) {

			string nodeId = node.Attributes["NodeId"].Value;

			XmlNode rose = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");

			DataRow dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(123);
			string ids = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			ids = EscapeString(ids);
			if(ids.Length < 1) {
				strResult = "";
				return;
			}


			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(228);
			string scoring = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			if(scoring != null && scoring.Length > 0) {
				string[] list = scoring.Split(';');
				// The arguments go in as list[3], list[4] with the indices swapped in the format
				// string, so totalMarks and selected map exactly as in FormatOptionalBlock.
				scoring = string.Format("<Scoring priority=\"1\" selected=\"{1}\" totalMarks=\"{0}\"></Scoring>", list[3], list[4]);
			}

			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(188);
			string responseVariables = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			responseVariables = EscapeString(responseVariables);
			if(responseVariables.Length > 0) {
				responseVariables = string.Format("<performanceIdentifier address=\"{0}\">{0}</performanceIdentifier>", responseVariables);
			}

			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(115);
			string outcomeVariables = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			outcomeVariables = EscapeString(outcomeVariables);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(189);
			string conditions = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(105);
			string responseTypes = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
			dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(337);
			string observeTypes = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);

			strResult = String.Format(strResult, nodeId, ids, scoring, responseVariables, outcomeVariables, conditions, responseTypes, observeTypes);
		}
		/// <summary>
		/// Fills {0} with the NodeId, {1} with 'true' or 'false' from property 341, and {2} with
		/// 'contains' or 'expected' from property 270. An exception from either lookup is
		/// swallowed.
		/// </summary>
		private void FormatStatusLine(global::System.Xml.XmlNode node, ref string strResult) {

			XmlNode rose = this.xmlDocument.DocumentElement.SelectSingleNode("//tns:Metadata");

			string hasError = "false"; // default value

			DataRow dr;
			try {
				dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(341);
				string intField = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
				intField = EscapeString(intField);
				// Only a case-insensitive 'true' sets the flag; any other value, null included,
				// gives 'false'.
				if(intField != null && intField.ToLower().Equals("true")) {
					hasError = "true";
				}
				else {
					hasError = "false";
				}
			}
			catch {
			}

			string format = "expected";
			try {
				dr = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(270);
				format = PropertyShared.GetValue(node, rose, dr, namespaceManager, null, false);
				format = EscapeString(format);
				// Any non-empty value of property 270 selects 'contains', and the value's own text
				// is not kept.
				if(format != null && !format.Equals("")) {
					format = "contains";
				}
				else {
					format = "expected";
				}
			}
			catch {
			}
			strResult = String.Format(strResult, node.Attributes["NodeId"].Value, hasError, format);
		}
	}
}
