/*
 * Builds pieces of QTI output by filling composite format templates with property values read from
 * an XML node. Each Fill method reads the node's identifier attribute and finds a reference node
 * through an XPath on the document root. It then looks up property definition rows by integer key
 * in the shared node-system dataset and resolves each value with PropertyShared.GetValue. The
 * result, usually escaped, replaces the caller's template through string.Format. Several methods
 * set the template to an empty string when a required value is empty, which tells the caller there
 * is nothing to emit. FillResponseTemplate also appends to the shared output field, so the order
 * of calls fixes the order of those declarations. QtiExport builds drop some image kinds and link
 * actions.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Shared;
using Shared.Dynamics;
using ICSharpCode.SharpZipLib.Zip;
using Shared.Controls;
using System.Security.Cryptography;
using Strings = StringTable.StringTable;

namespace Export
{
	/// <summary>
	/// Provides methods for building QTI output
	/// </summary>
	public partial class QtiBuilder
	{
        #region Properties

		/// <summary>
		/// Fills the template with the node's identifier, description and item reference
		/// </summary>
		private void FillIdentityTemplate( XmlNode node, ref string strTemplate )
		{
            // The node must carry this attribute, because .Value is read directly. The id feeds
            // both GetIdentName and placeholder {1}.
            string id = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            // The reference node is looked up on every call and passed to each GetValue call, so
            // each property value is resolved against the same document node.
            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));
            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(113);
            string strTitle   = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            // Escaping happens before GetIdentName, so the identifier name in placeholder {0} is
            // built from the escaped text.
            strTitle = EscapeString(strTitle);

            DataRow nodePropRow1  = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(191);
            string strDescription = Shared.PropertyShared.GetValue(node, refNode, nodePropRow1, this.namespaceManager);
            // An empty node value falls back to a column of the property definition row itself, so
            // placeholder {2} is filled from the dataset when the node sets nothing.
            if(strDescription.Length < 1)
                strDescription = nodePropRow1[Strings.dRxfdpXGkd(9740)].ToString();

            DataRow nodePropRow2    = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(192);
            string strItemReference = Shared.PropertyShared.GetValue(node, refNode, nodePropRow2, this.namespaceManager);
            if(strItemReference.Length < 1)
                strItemReference = nodePropRow2[Strings.dRxfdpXGkd(9740)].ToString();

            // The template must use placeholders {0} to {3}: identifier name, id, description and
            // item reference.
            strTemplate = string.Format( strTemplate, DynamicContent.GetIdentName( strTitle, id ), id, strDescription, strItemReference );
        }

		/// <summary>
		/// Fills the template with the node's identifier name and ID
		/// </summary>
		private void FillNameTemplate( XmlNode node, ref string strTemplate )
		{
            string id = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));
            // This uses a different property key than FillIdentityTemplate for its name, and only
            // {0} and {1} are filled.
            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(117);
            string strTitle   = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            strTitle = EscapeString(strTitle);

            strTemplate = string.Format( strTemplate, DynamicContent.GetIdentName( strTitle, id ), id );
        }

        /// <summary>
        /// Fills the template with the choice properties of the node
        /// </summary>
        private void FillChoiceTemplate(XmlNode node, ref string strTemplate, bool moveTemplate)
        {
            // The two key arrays are parallel and moveTemplate picks one. Only indexes 0, 3, 4 and
            // 5 are read below, and index 5 is 337 in both, so the script value comes from the
            // same property in either case.
            int[] moveProps = new int[] { 274, 275, 276, 277, 278, 337 };
            int[] linkProps = new int[] { 279, 280, 281, 282, 283, 337 };
            int[] prop = (moveTemplate ? moveProps : linkProps);

            string id = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));

            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(prop[0]);
            string strTitle   = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            strTitle = EscapeString(strTitle);

            // An empty escaped title makes the whole choice output empty and skips every later
            // lookup.
            if(strTitle.Length < 1)
            {
                strTemplate = "";
                return;
            }

            string strFlow = "";
            // The flow text exists only for the link variant. Property 338 is split on ';' and its
            // zero-based fields 3 and 4 go into a table format, so "a;b;c;d;e" gives "d" and "e".
            // That needs at least five fields.
            if(!moveTemplate)
            {
                DataRow nodePropRow1 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(338);
                strFlow = Shared.PropertyShared.GetValue(node, refNode, nodePropRow1, this.namespaceManager);
                if(strFlow != null  &&  strFlow.Length > 0)
                {
                    string strConvert = strFlow;
                    string[] strTokens = strConvert.Split(new char[] {';'});

                    strFlow = string.Format(Strings.dRxfdpXGkd(9618), strTokens[3], strTokens[4]);
                }
            }

            DataRow nodePropRow2 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(prop[3]);
            string stlNavigate = Shared.PropertyShared.GetValue(node, refNode, nodePropRow2, this.namespaceManager);
            // The navigate value is escaped and wrapped only when it is set. Otherwise placeholder
            // {4} stays empty.
            if(stlNavigate.Length > 0)
            {
                stlNavigate = string.Format(Strings.dRxfdpXGkd(9670), EscapeString(stlNavigate));
            }

            DataRow nodePropRow3 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(prop[4]);
            // The object value goes into {5} as-is, without escaping.
            string stlObject = Shared.PropertyShared.GetValue(node, refNode, nodePropRow3, this.namespaceManager);

            DataRow nodePropRow4 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(prop[5]);
            string strJsObject = Shared.PropertyShared.GetValue(node, refNode, nodePropRow4, this.namespaceManager);

            // A null script value is normalized to an empty string before formatting.
            if(strJsObject == null)
            {
               strJsObject = "";
            }

            // Placeholder {0} gets the raw id rather than an identifier name, and {3} is always an
            // empty string.
            strTemplate = string.Format(strTemplate, id, strTitle, strFlow, "", stlNavigate, stlObject, strJsObject);
        }

        /// <summary>
        /// Fills the template with the link, image and target properties of the node
        /// </summary>
        private void FillBoolTemplate(XmlNode node, ref string strTemplate)
        {
            string id = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));
            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(114);
            string strTitle   = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            strTitle = EscapeString(strTitle);

            DataRow nodePropRow1 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(319);
            // The stored value must be text that bool.Parse accepts. It picks which of two table
            // entries fills placeholder {9}.
            bool bTarget = bool.Parse(Shared.PropertyShared.GetValue(node, refNode, nodePropRow1, this.namespaceManager));
            string newWindow;
            if(bTarget)
                newWindow = Strings.dRxfdpXGkd(9768);
            else
                newWindow = Strings.dRxfdpXGkd(9796);

            // image
            DataRow nodePropRow2 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(213);
            string imgNormal = Shared.PropertyShared.GetValue(node, refNode, nodePropRow2, this.namespaceManager);
            // BuildPathReference returns an empty string for an unset image or a kind that the
            // build type drops.
            imgNormal = BuildPathReference(imgNormal);

            // Selected Image
            DataRow nodePropRow3 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(214);
            string imgSelected = Shared.PropertyShared.GetValue(node, refNode, nodePropRow3, this.namespaceManager);
            imgSelected = BuildPathReference(imgSelected);

            DataRow nodePropRow4 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(194);
            string strLink = Shared.PropertyShared.GetValue(node, refNode, nodePropRow4, this.namespaceManager);
            // An unset link falls back to the definition row's column, as in FillIdentityTemplate.
            if(strLink.Length < 1)
                strLink = nodePropRow4[Strings.dRxfdpXGkd(9740)].ToString();

            DataRow nodePropRow5 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(195);
            string strLink2 = Shared.PropertyShared.GetValue(node, refNode, nodePropRow5, this.namespaceManager);
            // A second link is wrapped only when present, so placeholder {5} is empty otherwise.
            if(strLink2.Length < 1)
                strLink2 = "";
            else
                strLink2 = string.Format(Strings.dRxfdpXGkd(9824), strLink2);

            DataRow nodePropRow6 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(215);
            string strBCdata = Shared.PropertyShared.GetValue(node, refNode, nodePropRow6, this.namespaceManager);

            // Property 215 must hold at least two ';' fields. "x;y;z" puts "x" into {6} and "y"
            // into {7}, and later fields are ignored.
            string[] bcSplit = strBCdata.Split(new char[]{';'});
            string strBC    = bcSplit[0];
            strBCdata = bcSplit[1];

            // The escaped title appears twice: inside the identifier name in {0} and on its own in
            // {8}.
            strTemplate = string.Format( strTemplate, DynamicContent.GetIdentName( strTitle, id ), id, strLink, imgNormal, imgSelected, strLink2, strBC, strBCdata, strTitle, newWindow);
        }

        /// <summary>
        /// Builds the path reference of an image setting
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        private string BuildPathReference(string imageName)
        {
            // The expected input is two ';'-separated fields, a kind and a name.
            string[] strSplit  = imageName.Split(new char[]{';'});
            // Empty input, or input with no ';' such as "pic.png", yields an empty reference.
            if (imageName.Length < 1  ||  strSplit.Length < 2)
                return "";

            // Two kinds from the string table are dropped only for QtiExport builds. Other build
            // types still get a path for them.
            if ((strSplit[0] == Strings.dRxfdpXGkd(9856) || strSplit[0] == Strings.dRxfdpXGkd(9870))  &&  this.buildType == BuildType.QtiExport)
                return "";

            // The kind is lowercased and the name is kept as-is. For a kind matching neither
            // entry, "Media;Logo.PNG" formats with "media" and "Logo.PNG".
            return string.Format(Strings.dRxfdpXGkd(9886), strSplit[0].ToLower(), strSplit[1]);
        }


        /// <summary>
        /// Fills the template with the full set of link, script, object and question properties of the node
        /// </summary>
        private void FillFullTemplate(XmlNode node, ref string strTemplate)
        {
            string id = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));

            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(285);
            string strTitle   = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            strTitle = EscapeString(strTitle);

            DataRow nodePropRow1 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(196);
            string strText = Shared.PropertyShared.GetValue(node, refNode, nodePropRow1, this.namespaceManager);
            strText = EscapeString(strText);
            // The emptiness check runs after escaping. An empty text clears the template and
            // returns before the remaining thirteen lookups.
            if(strText.Length < 1)
            {
                strTemplate = "";
                return;
            }

            DataRow nodePropRow2 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(197);
            string strKeep = Shared.PropertyShared.GetValue(node, refNode, nodePropRow2, this.namespaceManager);
            strKeep = EscapeString(strKeep);

            DataRow nodePropRow5 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(198);
            // The navigation script is inserted unescaped into placeholder {4}.
            string strJsNav = Shared.PropertyShared.GetValue(node, refNode, nodePropRow5, this.namespaceManager);

            DataRow nodePropRow6 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(199);
            string strJsStl = Shared.PropertyShared.GetValue(node, refNode, nodePropRow6, this.namespaceManager);
            // This value and the roll value below are wrapped in their table formats only when
            // non-empty, leaving {5} and {6} blank otherwise.
            if(strJsStl.Length > 0)
            {
                strJsStl = string.Format(Strings.dRxfdpXGkd(9908), strJsStl);
            }

            DataRow nodePropRow7 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(200);
            string strJsRollStl = Shared.PropertyShared.GetValue(node, refNode, nodePropRow7, this.namespaceManager);
            if(strJsRollStl.Length > 0)
            {
                strJsRollStl = string.Format(Strings.dRxfdpXGkd(9936), strJsRollStl);
            }

            DataRow nodePropRow8 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(284);
            string strObj = Shared.PropertyShared.GetValue(node, refNode, nodePropRow8, this.namespaceManager);
            // The object text is escaped, but the object style read next goes into {8} unescaped.
            strObj = EscapeString(strObj);

            DataRow nodePropRow9 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(204);
            string stlObj = Shared.PropertyShared.GetValue(node, refNode, nodePropRow9, this.namespaceManager);

            DataRow nodePropRow10 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(205);
            string strObjScript = Shared.PropertyShared.GetValue(node, refNode, nodePropRow10, this.namespaceManager);
            // Both object scripts fall back to their definition rows' column when the node leaves
            // them empty.
            if(strObjScript.Length < 1)
                strObjScript = nodePropRow10[Strings.dRxfdpXGkd(9740)].ToString();

            DataRow nodePropRow11 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(206);
            string strObjJsScript = Shared.PropertyShared.GetValue(node, refNode, nodePropRow11, this.namespaceManager);
            if(strObjJsScript.Length < 1)
                strObjJsScript = nodePropRow11[Strings.dRxfdpXGkd(9740)].ToString();

            // The question, answer and feedback values are used unescaped.
            DataRow nodePropRow12 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(334);
            string strQuestion = Shared.PropertyShared.GetValue(node, refNode, nodePropRow12, this.namespaceManager);

            DataRow nodePropRow13 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(335);
            string strQuestionAnswer = Shared.PropertyShared.GetValue(node, refNode, nodePropRow13, this.namespaceManager);

            DataRow nodePropRow14 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(336);
            string strFeedBack = Shared.PropertyShared.GetValue(node, refNode, nodePropRow14, this.namespaceManager);

            // Fourteen placeholders are filled. The answer (key 335) goes to {11} and the question
            // (key 334) to {12}, the reverse of the order they were read.
            strTemplate = string.Format( strTemplate, 
                DynamicContent.GetIdentName( strTitle, id ), 
                id, 
                strText,
                strKeep,
                strJsNav,
                strJsStl,
                strJsRollStl,
                strObj,
                stlObj,
                strObjScript,
                strObjJsScript,
                strQuestionAnswer,
                strQuestion,
                strFeedBack);
        }

        /// <summary>
        /// Fills the template with the node's identifier property
        /// </summary>
        /// <param name="node"></param>
        /// <param name="strTemplate"></param>
        private void FillSimpleTemplate(XmlNode node, ref string strTemplate)
        {
            // The id is read and discarded, but the node must still carry the attribute.
            _ = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));

            // Identifier
            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(289);
            string strIdentifier  = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            // Only placeholder {0} is filled, with the identifier unescaped.
            strTemplate = string.Format(strTemplate, strIdentifier);
        }
		
		/// <summary>
		/// Fills the template with the response properties of the node and appends its score declaration to the output
		/// </summary>
		/// <param name="node"></param>
		/// <param name="strTemplate"></param>
		private void FillResponseTemplate( XmlNode node, ref string strTemplate )
		{
            string id = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));

            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(208);
            // The version fills {0}. Placeholders {1} and {2} always receive empty strings.
            string strVersion  = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);
            string strEmpty1 = "";
            string strEmpty2 = "";

            DataRow nodePropRow1 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(211);
            string strItemId  = Shared.PropertyShared.GetValue(node, refNode, nodePropRow1, this.namespaceManager);
            // GetScoreName combines the stored item id with the node id to form the score name.
            strItemId = DynamicContent.GetScoreName( strItemId, id );

            // The clean name is derived from the unescaped score name and then escaped. The score
            // name itself is escaped separately, so {3} and {5} can differ.
            string strClean = qmCleanString(strItemId);
            strClean = EscapeString(strClean);

            strItemId = EscapeString(strItemId);

            DataRow nodePropRow2 = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(212);
            string strItemScoreValue = Shared.PropertyShared.GetValue(node, refNode, nodePropRow2, this.namespaceManager);
            // The score value is compared case-insensitively against a table entry and replaced by
            // another entry on a match.
            if(strItemScoreValue.ToLower() == Strings.dRxfdpXGkd(9962))
                strItemScoreValue = Strings.dRxfdpXGkd(9978);

            // Store score declaration
            this.output =
                this.output +
                Strings.dRxfdpXGkd(9996) + strClean +
                   Strings.dRxfdpXGkd(10026) + strClean +
                   Strings.dRxfdpXGkd(10110) + strClean +
                   Strings.dRxfdpXGkd(10218) + strClean +
                   Strings.dRxfdpXGkd(10304) + strClean +
                   Strings.dRxfdpXGkd(10388) + strClean +
                   Strings.dRxfdpXGkd(10496);

			// Above, one score declaration was appended to the shared output field, with the clean
			// name between fixed fragments six times. Repeated calls therefore accumulate
			// declarations in call order.
			strTemplate = string.Format( strTemplate, strVersion, strEmpty1, strEmpty2, strItemId, strItemScoreValue, strClean );
		}


        /// <summary>
        /// Lowercases ASCII capitals, keeps ASCII digits, lowercase letters and '-', and drops
        /// every other character, including non-ASCII letters.
        /// </summary>
        public static string qmCleanString(string inputString)
        {
            string str = "";
            char[] inputChars = inputString.ToCharArray();

            for (int i = 0; i < inputChars.Length; i++)
            {
                int c = inputChars[i];
                // Codes 65 to 90 are 'A' to 'Z', and adding 32 maps each one to its lowercase
                // form.
                if (c > 64 && c < 91)
                    str = str + (char)(c + 32);
                else if (c > 47 && c < 58 || c > 96 && c < 123 || c == '-')
                    str = str + inputChars[i];
            }

            // Only the last 48 characters survive. A 60-character result becomes Substring(12,
            // 48).
            if (str.Length > 48)
                str = str.Substring(str.Length - 48, 48);

            // For example, "Item_A-1 x" becomes "itema-1x": the underscore and space are dropped
            // and 'I' and 'A' are lowercased.
            return str;
        }


        /// <summary>
        /// Fills the template with the script for the node's action
        /// </summary>
        /// <param name="node"></param>
        /// <param name="strTemplate"></param>
        private void FillActionTemplate(XmlNode node, ref string strTemplate)
        {
            // The id is read and discarded, so the node must still carry the attribute.
            _ = node.Attributes[Strings.dRxfdpXGkd(6952)].Value;

            XmlNode refNode = this.xmlDocument.DocumentElement.SelectSingleNode(Strings.dRxfdpXGkd(9326));

            // Action
            DataRow nodePropRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(303);
            string strAction  = Shared.PropertyShared.GetValue(node, refNode, nodePropRow, this.namespaceManager);

            string strResult = "";

            // An empty action leaves the result empty, and the template's {0} is filled with an
            // empty string.
            if (strAction.Length > 0)
            {
                // The type is the text before the first occurrence of a table separator, parsed
                // into ActionType ignoring case. The token starts one character after that
                // position.
                string strType = strAction.Substring(0, strAction.IndexOf(Strings.dRxfdpXGkd(1860)));
                ActionType actionType = (ActionType)Enum.Parse(typeof(ActionType), strType, true);
                string strToken = strAction.Substring(strAction.IndexOf(Strings.dRxfdpXGkd(1860))+1);

                // An action with a type but no token clears the whole template.
                if (strToken.Length < 1)
                {
                    strTemplate = "";
                    return;
                }

                switch (actionType)
                {
                    case ActionType.Link:
                    {
                        // A chain that cannot be resolved becomes the shared not-available
                        // constant, which is escaped inside the link format.
                        string strIdentChain = DynamicContent.GetIdentChainFromIDChain( strToken, this.xmlDocument, refNode, this.namespaceManager);
                        if(strIdentChain == null)
                            strIdentChain = Shared.Constants.referenceNotAvailable;
                        
                        strResult = string.Format(Strings.dRxfdpXGkd(10560), EscapeString(strIdentChain));
                        break;
                    }

                    case ActionType.TestPoolItem:
                    {
                        // Test pool item actions produce no script in QtiExport builds.
                        if(this.buildType == BuildType.QtiExport)
                            strResult = "";
                        else
                        {
                            // Identifier
                            string[] strSplit = strToken.Split('.');
                            // Only the last '.' segment is resolved, so "a.b.c" looks up "c".
                            string strIdentChain = DynamicContent.GetIdentChainFromIDChain( strSplit[strSplit.Length-1], this.xmlDocument, refNode, this.namespaceManager);
                            if(strIdentChain == null)
                                strIdentChain = Shared.Constants.referenceNotAvailable;
                        
                            strResult = string.Format(Strings.dRxfdpXGkd(10632), EscapeString(strIdentChain));
                        }
                        break;
                    }

                    case ActionType.Score:
                    {
                        // The score token holds ';' fields: [0] score type, [1] test id, [2]
                        // operator, [3] value. Field [1] must exist, and Ordinal, Proglink and
                        // Ostlink also need [3].
                        string[] strSplit = strToken.Split(new char[]{';'});
                        // A score action without a test id clears the whole template.
                        if (strSplit[1].Length < 1)
                        {
                            strTemplate = "";
                            return;
                        }

                        // Unlike the action type, the score type is parsed case-sensitively.
                        SetScoreType ssType = (SetScoreType)Enum.Parse(typeof(SetScoreType), strSplit[0]);
                        string strTest	  = strSplit[1];
                        string strOper	  = strSplit[2];
                        // strTest is cleared after building the XPath, so a missing test node
                        // yields the not-available constant rather than the raw id.
                        XmlNode nDefault = this.xmlDocument.DocumentElement.SelectSingleNode(string.Format(Strings.dRxfdpXGkd(10680), strTest));
                        strTest = null;
                        if(nDefault != null)
                        {
                            strTest = DynamicContent.GetDefaultName(nDefault, refNode, this.namespaceManager);
                            // The test node's default name is combined with that node's own id by
                            // GetScoreName, then escaped.
                            strTest = EscapeString(DynamicContent.GetScoreName(strTest, nDefault.Attributes[Strings.dRxfdpXGkd(6952)].Value));
                        }
                        if(strTest == null)
                            strTest = Shared.Constants.referenceNotAvailable;


                        switch(ssType)
                        {
                            case SetScoreType.Ordinal:
                            {
                                // Value
                                string strValue = EscapeString(strSplit[3]);

                                // Ordinal scores fill operator, test name and escaped value.
                                strResult = string.Format(Strings.dRxfdpXGkd(10718), strOper, strTest, strValue);
                                break;
                            }

                            case SetScoreType.Proglink:
                            {
                                // Program links produce no script in QtiExport builds.
                                if(this.buildType == BuildType.QtiExport)
                                    strResult = "";
                                else
                                {
                                    // Identifier
                                    string strValue = strSplit[3];
                                    // An empty link value clears the whole template.
                                    if(strValue.Length < 1)
                                    {
                                        strTemplate = "";
                                        return;
                                    }

                                    string strChecker="";
                                    string strIdentifier = strValue;
                                    strChecker = "";
                                    // A value starting with 'I' carries a checker. The checker is
                                    // the text beginning two characters after the last occurrence
                                    // of the table separator, and the identifier is the text from
                                    // index 2 up to that occurrence.
                                    if(strIdentifier[0] == 'I')
                                    {
                                        strChecker  = strIdentifier.Substring(strIdentifier.LastIndexOf(Strings.dRxfdpXGkd(7968))+2);
                                        strIdentifier = strIdentifier.Substring(2, strIdentifier.LastIndexOf(Strings.dRxfdpXGkd(7968))-2);
                                    }
                                    else
                                    {
                                        // Any other value only loses its first character.
                                        strIdentifier = strIdentifier.Substring(1);
                                    }

                                    if(strChecker.Length > 0)
                                    {
                                        // The checker is wrapped only when present, so the last
                                        // placeholder is empty for values not starting with 'I'.
                                        strChecker = string.Format(Strings.dRxfdpXGkd(10816), strChecker);
                                    }
                                    string strIdentChain = DynamicContent.GetIdentChainFromIDChain( strIdentifier, this.xmlDocument, refNode, this.namespaceManager);
                                    if(strIdentChain != null)
                                    {
                                        // auxiliaryText is inserted just before the first
                                        // separator occurrence in the resolved chain, and the
                                        // result is then escaped.
                                        strIdentChain = strIdentChain.Insert( strIdentChain.IndexOf(Strings.dRxfdpXGkd(7968)), this.auxiliaryText );
                                        strIdentChain = EscapeString(strIdentChain);
                                    }
                                    else
                                        strIdentChain = Shared.Constants.referenceNotAvailable;

                                    strResult = string.Format(Strings.dRxfdpXGkd(10842), strOper, strTest, strIdentChain, strChecker);
                                }
                                break;
                            }

                            case SetScoreType.Ostlink:
                            {
                                // Object links produce no script in QtiExport builds either.
                                if(this.buildType == BuildType.QtiExport)
                                    strResult = "";
                                else
                                {
                                    // Identifier
                                    string strValue = strSplit[3];
                                    if(strValue.Length < 1)
                                    {
                                        strTemplate = "";
                                        return;
                                    }

                                    // For "a.b.c", "a" and "b" are joined with the table separator
                                    // and resolved. "c" is then appended after the chain, with
                                    // auxiliaryText already inserted, using the same separator.
                                    string[] strIdSplit = strValue.Split('.');
                                    string strIdentifier = string.Join(Strings.dRxfdpXGkd(7968), strIdSplit, 0, strIdSplit.Length-1);    // join all but last
                                    string strIdentChain = DynamicContent.GetIdentChainFromIDChain( strIdentifier, this.xmlDocument, refNode, this.namespaceManager);
                                    if(strIdentChain != null)
                                    {
                                        strIdentChain = strIdentChain.Insert( strIdentChain.IndexOf(Strings.dRxfdpXGkd(7968)), this.auxiliaryText );
                                        strValue = EscapeString(strIdentChain + Strings.dRxfdpXGkd(7968) + strIdSplit[strIdSplit.Length-1]);
                                    }
                                    else
                                        strValue = Shared.Constants.referenceNotAvailable;

                                    strResult = string.Format(Strings.dRxfdpXGkd(10958), strOper, strTest, strValue);
                                }
                                break;
                            }
                        } //setscoretype

                        break;
                    }

                }
            }

            // Score types not handled above, and action types other than these three, leave the
            // result empty. The template's single {0} placeholder receives it.
            strTemplate = string.Format(strTemplate, strResult);
        }

		#endregion Properties
	}
}
