using System;
using System.IO;
using System.Security;
using System.Xml;
using System.Windows.Forms;
using Utility.XMLHelper;

namespace Export {
    public partial class QtiBuilder
    {
        private void WriteConfigFile(XmlNode presentation)
        {
            // When this setting is off, nothing is created and the method has no effect.
            if (Shared.DebugSettings.Instance.InsertIMSManifest)
            {
                // The manifest goes into a ModularizationGroups subfolder of the directory that
                // holds outputPath. CreateDirectory does nothing if the folder already exists, and
                // File.CreateText replaces any earlier manifest there. Separators are fixed
                // backslashes, so the path follows Windows conventions.
                string parentDir = Directory.GetParent(outputPath).FullName;
                Directory.CreateDirectory(parentDir + "\\ModularizationGroups");
                StreamWriter package = File.CreateText(parentDir + "\\ModularizationGroups\\imsmanifest.xml");
                package.WriteLine("<manifest xmlns=\"http://www.imsproject.org/xsd/imscp_rootv1p1p2\"");
                package.WriteLine("          xmlns:imsmd=\"http://www.imsglobal.org/xsd/imsmd_rootv1p2p1\"");
                package.WriteLine("          xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
                package.WriteLine("          identifier=\"EXPORT_GENERATED_PACKAGE\">");
                // Slot 0 acts as an on/off flag: only a value equal to "true" ignoring case, such
                // as "True", lets slot 1 be read. The title is read again for each of the six
                // elements and escaped each time with SecurityElement.Escape, so characters like <
                // or & become entities.
                string hasTitle = GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 0);
                if (hasTitle.ToLower().Equals("true"))
                {
                    package.WriteLine("            <imsmd:title>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 1)) + "</imsmd:title>");
                    package.WriteLine("                    <imsmd:string>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 1)) + "</imsmd:string>");
                    package.WriteLine("            <title>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 1)) + "</title>");
                    package.WriteLine("                <langstring>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 1)) + "</langstring>");
                    package.WriteLine("            <ims_title>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 1)) + "</ims_title>");
                    package.WriteLine("            <display_title>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.title.text, false, string.Empty, 1)) + "</display_title>");
                }
                
                // The description uses the same flag pattern and adds one more langstring element
                // after the title entries.
                string hasDescription = GetSingleValue(presentation, DataModelNodeValues.manifest.ims.description.text, false, string.Empty, 0);
                if (hasDescription.ToLower().Equals("true"))
                {
                    package.WriteLine("                <langstring>" + SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.description.text, false, string.Empty, 1)) + "</langstring>");
                }

                try
                {
                    // Slot 1 must parse as an integer. A value of "2" writes 2 into all three hour
                    // elements, while "two" makes int.Parse throw before anything is written, so
                    // the catch drops all three together.
                    string hours = GetSingleValue(presentation, DataModelNodeValues.manifest.ims.expectedDuration.hourscounter, false, string.Empty, 0);
                    if (hours.ToLower().Equals("true"))
                    {
                        int number = int.Parse(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.expectedDuration.hourscounter, false, string.Empty, 1));
                        package.WriteLine("             <hours>" + number + "</hours>");
                        package.WriteLine("             <typicallearninghours>" + number + "</typicallearninghours>");
                        package.WriteLine("             <durationhours>" + number + "</durationhours>");
                    }
                }
                catch(Exception e) {}

                try
                {
                    // The keyword text is escaped once and reused for all three keyword elements.
                    string keyword = GetSingleValue(presentation, DataModelNodeValues.manifest.ims.keyword.text, false, string.Empty, 0);
                    if (keyword.ToLower().Equals("true"))
                    {
                        string words = SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.keyword.text, false, string.Empty, 1));
                        package.WriteLine("             <keyword>" + words + "</keyword>");
                        package.WriteLine("             <imsmd:keyword>" + words + "</imsmd:keyword>");
                        package.WriteLine("             <keywordstring>" + words + "</keywordstring>");
                    }
                }
                catch(Exception ee) {}

                try
                {
                    // Uses the same integer rule as the hours block, here for a single minutes
                    // element.
                    string minutes = GetSingleValue(presentation, DataModelNodeValues.manifest.ims.expectedDuration.minutescounter, false, string.Empty, 0);
                    if (minutes.ToLower().Equals("true"))
                    {
                        int number = int.Parse(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.expectedDuration.minutescounter, false, string.Empty, 1));
                        package.WriteLine("             <minutes>" + number + "</minutes>");
                    }
                }
                catch(Exception eee) {}

                try
                {
                    // This is free text, so it is escaped; when the flag is not "true" the element
                    // is left out.
                    string additionalinformation = GetSingleValue(presentation, DataModelNodeValues.manifest.ims.expectedDuration.additionalinformation, false, string.Empty, 0);
                    if (additionalinformation.ToLower().Equals("true"))
                    {
                        string add = SecurityElement.Escape(GetSingleValue(presentation, DataModelNodeValues.manifest.ims.expectedDuration.additionalinformation, false, string.Empty, 1));
                        package.WriteLine("             <additionalinformation>" + add + "</additionalinformation>");
                    }
                }
                catch(Exception eeeee) {}

                package.WriteLine("    <presentation>");
                // The presentation block holds plain settings read straight from slot 0 with no
                // flag check. Each write sits in its own try, so one failing read leaves the
                // others in place.
                try
                {
                    package.WriteLine("                <ProtectHTML>" + GetSingleValue(presentation, DataModelNodeValues.ProtectHTML, false, string.Empty, 0) + "</ProtectHTML>");
                }
                catch
                { }

                try
                {
                    package.WriteLine("                <ExpectedStrankMargin>" + GetSingleValue(presentation, DataModelNodeValues.ExpectedStrankMargin, false, string.Empty, 0) + "</ExpectedStrankMargin>");
                }
                catch
                { }

                try
                {
                    package.WriteLine("                <ShowTitleInReview>" + GetSingleValue(presentation, DataModelNodeValues.ShowTitleInReview, false, string.Empty, 0) + "</ShowTitleInReview>");
                }
                catch
                { }

                try
                {
                    // Applies only under a professional license. bool.Parse accepts "true" or
                    // "False" in any case but throws on other text, and then the element is
                    // skipped.
                    if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                    {
                        // The parsed value is stored in the appendSpacer field rather than a
                        // local, so it outlives this call. If parsing fails, the field keeps
                        // whatever value it had before.
                        appendSpacer = bool.Parse(GetSingleValue(presentation, DataModelNodeValues.ShowFeedback, false, string.Empty, 0));
                        package.WriteLine("                <ShowFeedback>" + appendSpacer + "</ShowFeedback>");
                    }
                }
                catch
                { }

                bool adaptive = false;
                try
                {
                    if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                    {
                        // When the adaptive setting parses as true, both adaptive indexes are
                        // written with the fixed value 0; a false or unparsable value writes
                        // neither.
                        adaptive = bool.Parse(GetSingleValue(presentation, DataModelNodeValues.Adaptive, false, string.Empty, 0));
                        if (adaptive)
                        {
                            package.WriteLine("                <AdaptiveStartIndex>" + 0 + "</AdaptiveStartIndex>");
                            package.WriteLine("                <AdaptiveExitIndex>" + 0 + "</AdaptiveExitIndex>");
                        }
                    }
                }
                catch
                { }

                bool omitresultsdatafile = false;
                try
                {
                    // This element is emitted only for LMS builds; every other build type leaves
                    // it out entirely.
                    if (buildType == BuildType.LMS)
                    {
                        omitresultsdatafile = bool.Parse(GetSingleValue(presentation, DataModelNodeValues.OmitResultsDataFile, false, string.Empty, 0));
                        package.WriteLine("                <OmitResultsDataFile>" + omitresultsdatafile + "</OmitResultsDataFile>");
                    }
                }
                catch
                { }

                package.WriteLine("    </presentation>");

                try
                {
                    bool.Parse(GetSingleValue(presentation, DataModelNodeValues.DefaultResourceHref, false, string.Empty, 0));
                }
                catch
                { }
                
                // Both values start empty, so the default checks below still work when the try
                // block fails on its first read.
                string author = string.Empty;
                string webpageCopywrite = string.Empty;
                try
                {
                    webpageCopywrite = GetSingleValue(presentation, DataModelNodeValues.WebPageCopyRights, true, string.Empty, 0);
                    author = GetSingleValue(presentation, DataModelNodeValues.ExpectedStrankApportionPositiveValue, true, string.Empty, 0);
                }
                catch{}

                // Defaults apply only when the earlier reads gave empty strings; the manifest
                // settings below can still override them.
                if (author.Equals("")) author = "Exam Author";
                if (webpageCopywrite.Equals("")) webpageCopywrite = "Copyright 2005 by author";

                try
                {
                    // An override wins whenever its flag is "true", even if slot 1 is empty.
                    // Because the defaults were applied earlier, an empty override leaves the
                    // author empty.
                    string manifestauthor = GetSingleValue(presentation, DataModelNodeValues.manifest.author, false, string.Empty, 0);
                    if (manifestauthor.ToLower().Equals("true"))
                    {
                        author = GetSingleValue(presentation, DataModelNodeValues.manifest.author, false, string.Empty, 1);
                    }
                }
                catch (Exception e) {}

                try
                {
                    string manifestcopyright = GetSingleValue(presentation, DataModelNodeValues.manifest.copyright, false, string.Empty, 0);
                    if (manifestcopyright.ToLower().Equals("true"))
                    {
                        webpageCopywrite = GetSingleValue(presentation, DataModelNodeValues.manifest.copyright, false, string.Empty, 1);
                    }
                }
                catch (Exception e) {}

                // Escaping happens once, after every source has been considered, so default and
                // overridden values are each escaped exactly once. It also turns double quotes
                // into &quot;, which keeps the attribute values below well-formed.
                author = SecurityElement.Escape(author);
                webpageCopywrite = SecurityElement.Escape(webpageCopywrite);
                package.WriteLine("    <ims_qtiasiv1p2p1:author_data author=\"" + author + "\">");
                package.WriteLine("        <organization name=\"" + webpageCopywrite + "\" />");
                package.WriteLine("        <organization display_name=\"" + webpageCopywrite + "\" />");
                package.WriteLine("        <organization text=\"" + webpageCopywrite + "\" />");
                package.WriteLine("    </ims_qtiasiv1p2p1:author_data>");
                package.WriteLine("    <ims_qtiasiv1p2p1:publication>");
                package.WriteLine("        <organization name=\"" + author + "\" />");
                package.WriteLine("        <organization display_name=\"" + author + "\" />");
                package.WriteLine("        <organization text=\"" + author + "\" />");
                package.WriteLine("    </ims_qtiasiv1p2p1:publication>");
                package.WriteLine("</manifest>");
                package.Close();
            }
        }
    }
}
