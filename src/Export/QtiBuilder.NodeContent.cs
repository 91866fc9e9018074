/*
 * Reads license-dependent node settings, counts the items under a node, and turns a node's child
 * list into markup by looking up each child's type attribute. BuildNodeContent makes three passes
 * over every child, using lookup tables that are built once and then kept in LookupTables. The
 * first pass opens a script wrapper and may set BaseTemplate, the second calls a builder for that
 * type and advances the instance field index, and the third closes the wrapper. BaseTemplate is
 * instance state that BuildMediaItem reads as its label, so a group's template reaches the items
 * nested under it until the group's own close step sets it back to null. Section children store
 * their answer text in ValueCache before BuildSection runs, and BuildSection reads that cache.
 */
using System;
using System.Xml;
using Shared.Miscellenous;

namespace Export
{
	public partial class QtiBuilder
	{
		/// <summary>
		/// Starts from property row 222, which is read through PropertyShared and then escaped. A
		/// Professional license can replace that value with setting 491 if it is not empty, and a
		/// Basic license then replaces the result with a fixed escaped string.
		/// </summary>
		private string ResolveFieldValue(XmlNode obj, XmlNode sj)
		{
            System.Data.DataRow row = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(222);
            string objectPosition = Shared.PropertyShared.GetValue(obj, sj, row, this.namespaceManager,null,true);
            // Escaping happens here, before the override further down, so a value taken from
            // setting 491 is returned without escaping.
            objectPosition=EscapeString(objectPosition);

			// Any exception while reading the override is ignored, so the escaped default from row
			// 222 is kept.
			try
			{

				if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
				{
					string newPosition = getImageWidthValue(sj, 491, false, StringTable.StringTable.Get(7334), 0);
					if (newPosition != null && newPosition != "")
					{
						objectPosition = newPosition;
					}
				}
			}
			catch (Exception)
			{
			}

			// This check runs after the Professional override, so under a Basic license the fixed
			// string is returned whatever came before.
			if(Shared.Miscellenous.Utilities.IsBasicLicense())
			{
				objectPosition = EscapeString(StringTable.StringTable.Get(18088));
			}
			return objectPosition;
		}
		/// <summary>
		/// Returns "" unless a Professional license is active and setting 523 gives a non-empty
		/// value. A failed read also leaves "".
		/// </summary>
		private string ResolveOptionalValue(XmlNode obj, XmlNode sj) 
		{
			string objectURL="";

			try
			{

				if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
				{
					string newObjectUrl = this.getObjectViewOptionValue(sj, 523, false);
					if (newObjectUrl != null && newObjectUrl != "")
					{
						objectURL = newObjectUrl;
					}
				}
			}
			catch (Exception)
			{
			}
			return objectURL;
		}

		/// <summary>
		/// Adds one to DisplayOrder for each item-type child and recurses into the two group-like
		/// types. The count therefore covers nested items as well. For example, a group holding two
		/// items, next to one item at the top level, raises DisplayOrder by 3.
		/// </summary>
		private void CountMatchingNodes(XmlNode node_p)
		{
			if(node_p.HasChildNodes)
			{
				// Having child nodes is not enough. The child element selected here must exist, or
				// ChildNodes throws.
				XmlNodeList child_Nodes = node_p.SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;
				for(int i = 0; i < child_Nodes.Count; i++)
				{
					string nodeName;
					// Every child must carry the type attribute, or .Value throws. The null test
					// only covers an attribute that is present but has a null value.
					if((nodeName = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value)!=null)
					{
						// Filled on the first call only. Later calls, including the recursive
						// ones, reuse the stored table.
						if (LookupTables.TableM == null)
						{
							System.Collections.Generic.Dictionary<string, int> dictionary_1 = new System.Collections.Generic.Dictionary<string, int>(13);
							dictionary_1.Add(StringTable.StringTable.Get(1828), 0);
							dictionary_1.Add(StringTable.StringTable.Get(1866), 1);
							dictionary_1.Add(StringTable.StringTable.Get(18120), 2);
							dictionary_1.Add(StringTable.StringTable.Get(18172), 3);
							dictionary_1.Add(StringTable.StringTable.Get(18202), 4);
							dictionary_1.Add(StringTable.StringTable.Get(18242), 5);
							dictionary_1.Add(StringTable.StringTable.Get(18286), 6);
							dictionary_1.Add(StringTable.StringTable.Get(18342), 7);
							dictionary_1.Add(StringTable.StringTable.Get(18384), 8);
							dictionary_1.Add(StringTable.StringTable.Get(18434), 9);
							dictionary_1.Add(StringTable.StringTable.Get(18468), 10);
							dictionary_1.Add(StringTable.StringTable.Get(18504), 11);
							dictionary_1.Add(StringTable.StringTable.Get(18538), 12);
							LookupTables.TableM = dictionary_1;
						}
						int num;
						if (LookupTables.TableM.TryGetValue(nodeName, out num))
						{
							// Codes 0 and 1 recurse, codes 2 to 11 are counted, and code 12 or a
							// name not in the table is skipped without counting.
							switch (num)
							{
								case 12:
									continue;
								case 0:
								case 1:
									CountMatchingNodes(child_Nodes.Item(i));
									break;

								case 2:
								case 3:
								case 4:
								case 5:
								case 6:
								case 7:
								case 8:
								case 9:
								case 10:
								case 11:
									this.DisplayOrder = this.DisplayOrder + 1;
									break;
								default:
									continue;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends each child's markup in document order and recurses into groups. Because the
		/// index field is shared, item numbers continue across nesting levels.
		/// </summary>
		private string BuildNodeContent(XmlNode node_p, string originalSource)
		{
			string returnString = "";


			// This element must exist on node_p, or the call throws before any markup is built.
			XmlNodeList child_Nodes = node_p.SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;

			for(int i=0; i < child_Nodes.Count; i++)
			{
				string nodeName;


				if((nodeName = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value)!=null)
				{
					// TableN leaves out the first type name from TableM, and its codes are shifted
					// down by one. This pass therefore only deals with the group type (code 0) and
					// the item types.
					if (LookupTables.TableN == null)
					{
						System.Collections.Generic.Dictionary<string, int> dictionary_2 = new System.Collections.Generic.Dictionary<string, int>(12);
						dictionary_2.Add(StringTable.StringTable.Get(1866), 0);
						dictionary_2.Add(StringTable.StringTable.Get(18120), 1);
						dictionary_2.Add(StringTable.StringTable.Get(18172), 2);
						dictionary_2.Add(StringTable.StringTable.Get(18202), 3);
						dictionary_2.Add(StringTable.StringTable.Get(18242), 4);
						dictionary_2.Add(StringTable.StringTable.Get(18286), 5);
						dictionary_2.Add(StringTable.StringTable.Get(18342), 6);
						dictionary_2.Add(StringTable.StringTable.Get(18384), 7);
						dictionary_2.Add(StringTable.StringTable.Get(18434), 8);
						dictionary_2.Add(StringTable.StringTable.Get(18468), 9);
						dictionary_2.Add(StringTable.StringTable.Get(18504), 10);
						dictionary_2.Add(StringTable.StringTable.Get(18538), 11);
						LookupTables.TableN = dictionary_2;
					}
					int num;
					if (LookupTables.TableN.TryGetValue(nodeName, out num))
					{
						switch (num)
						{
							// A group sets BaseTemplate, opens a single wrapper around it, and
							// recurses. Its nested items then see a non-null BaseTemplate and do
							// not open wrappers of their own.
							case 0:
								this.BaseTemplate = this.GetRenderedValue(child_Nodes.Item(i), this.index, originalSource);
								returnString += this.BuildScriptWrapper(this.BaseTemplate, StringTable.StringTable.Get(18584));
								returnString += this.BuildNodeContent(child_Nodes.Item(i), originalSource);
								break;
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
							case 7:
							case 8:
							case 9:
							case 10:
							case 11:
								// Only an item outside any group gets its own wrapper. The second
								// argument is an optional value taken from the child, and it stays
								// "" if reading it fails.
								if (this.BaseTemplate == null)
								{
									string perio = "";

									try
									{
										perio = child_Nodes.Item(i).SelectSingleNode(StringTable.StringTable.Get(18596)).Value;
										perio = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(perio, StringTable.StringTable.Get(7334), 0);
									}
									catch
									{
									}
									returnString += this.BuildScriptWrapper(this.GetRenderedValue(child_Nodes.Item(i), this.index, originalSource), perio);
								}
								break;
						}
					}
				}

				string nodeName2;
				// The same type names map to different codes in TableO. For example, the group
				// type is code 0 in TableN but code 1 here, where it does nothing because its
				// content was already built by the recursion in the first pass.
				if ((nodeName2 = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value) != null)
				{
					if (LookupTables.TableO == null)
					{
						System.Collections.Generic.Dictionary<string, int> dictionary_3 = new System.Collections.Generic.Dictionary<string, int>(14);
						dictionary_3.Add(StringTable.StringTable.Get(1828), 0);
						dictionary_3.Add(StringTable.StringTable.Get(1866), 1);
						dictionary_3.Add(StringTable.StringTable.Get(18120), 2);
						dictionary_3.Add(StringTable.StringTable.Get(18172), 3);
						dictionary_3.Add(StringTable.StringTable.Get(18202), 4);
						dictionary_3.Add(StringTable.StringTable.Get(18242), 5);
						dictionary_3.Add(StringTable.StringTable.Get(18286), 6);
						dictionary_3.Add(StringTable.StringTable.Get(18342), 7);
						dictionary_3.Add(StringTable.StringTable.Get(18384), 8);
						dictionary_3.Add(StringTable.StringTable.Get(18434), 9);
						dictionary_3.Add(StringTable.StringTable.Get(18468), 10);
						dictionary_3.Add(StringTable.StringTable.Get(18504), 11);
						dictionary_3.Add(StringTable.StringTable.Get(18538), 12);
						dictionary_3.Add(StringTable.StringTable.Get(9270), 13);
						LookupTables.TableO = dictionary_3;
					}
					int num2;
					if (LookupTables.TableO.TryGetValue(nodeName2, out num2))
					{
						switch (num2)
						{
							case 0:
								// The type at code 0 is only built under a Professional license.
								// Without one, it adds nothing and does not advance index.
								if(Shared.Miscellenous.Utilities.IsProfessionalLicense())
								{
									returnString += this.BuildQuestionItem(child_Nodes.Item(i),originalSource);								
								}
								break;
							case 1:
								break;
							case 2:
								// Each builder receives the current index, which is then increased
								// by one. With index 5, two item children in a row get 5 and 6,
								// and index ends at 7.
								returnString += this.RenderNumberField(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 3:
								returnString += this.BuildNodeOutput(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 4:
								// EscapeValues decides which of the two builders is used. Both
								// advance index in the same way.
								if (EscapeValues)
								{
									returnString += this.BuildShuffledNode(child_Nodes.Item(i), index, originalSource);
								}
								else
								{
									returnString += this.BuildOrderedNode(child_Nodes.Item(i), index, originalSource);
								}
								index++;
								break;
							case 5:
								returnString += this.BuildExportEntry(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 6:
								returnString += this.RenderTextField(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 7:
								returnString += this.RenderDateField(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 8:
								returnString += this.RenderListField(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 9:
								returnString += this.FormatNodeValue(child_Nodes.Item(i), index, originalSource);
								index++;
								break;
							case 10:
								returnString += this.BuildResourceEntry(child_Nodes.Item(i), index, originalSource, null);
								index++;
								break;
							case 11:
								returnString += this.BuildResourceEntry(child_Nodes.Item(i), index, originalSource, StringTable.StringTable.Get(18760));
								index++;
								break;
							// Only in multiple-format or appended output does this type take a
							// number and advance index. Otherwise it always receives 0 and leaves
							// index unchanged.
							case 12:
								if (this.IsMultipleFormat || this.IsAppendedOutput)
								{
									returnString += this.FormatNodeOutput(child_Nodes.Item(i), index, originalSource);
									index++;
								}
								else
								{
									returnString += this.FormatNodeOutput(child_Nodes.Item(i), 0, originalSource);
								}
								break;

							case 13:
								// Sections have no number and do not touch index.
								string sectionText = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(6952)].Value;
								try
								{
									string currentAnswerText = child_Nodes.Item(i).SelectSingleNode(StringTable.StringTable.Get(18774)).Value;
									currentAnswerText = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(currentAnswerText, StringTable.StringTable.Get(7334), 0);
									// The answer text becomes the key and the section id becomes
									// the value. If the read or the Add throws, caching is skipped
									// without notice and the section is still built.
									this.ValueCache.Add(currentAnswerText, sectionText);
								}
								catch
								{
								}
								returnString += this.BuildSection(sectionText, child_Nodes.Item(i));
								break;
						}
					}
				}

				string nodeName3;
				if ((nodeName3 = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value) != null)
				{
					if (LookupTables.TableP == null)
					{
						System.Collections.Generic.Dictionary<string, int> dictionary_4 = new System.Collections.Generic.Dictionary<string, int>(12);
						dictionary_4.Add(StringTable.StringTable.Get(1866), 0);
						dictionary_4.Add(StringTable.StringTable.Get(18120), 1);
						dictionary_4.Add(StringTable.StringTable.Get(18172), 2);
						dictionary_4.Add(StringTable.StringTable.Get(18202), 3);
						dictionary_4.Add(StringTable.StringTable.Get(18242), 4);
						dictionary_4.Add(StringTable.StringTable.Get(18286), 5);
						dictionary_4.Add(StringTable.StringTable.Get(18342), 6);
						dictionary_4.Add(StringTable.StringTable.Get(18384), 7);
						dictionary_4.Add(StringTable.StringTable.Get(18434), 8);
						dictionary_4.Add(StringTable.StringTable.Get(18468), 9);
						dictionary_4.Add(StringTable.StringTable.Get(18504), 10);
						dictionary_4.Add(StringTable.StringTable.Get(18538), 11);
						LookupTables.TableP = dictionary_4;
					}
					int num3;
					// In this third pass, the group type closes its wrapper and clears
					// BaseTemplate, after all of its nested children were handled during the first
					// pass.
					if (LookupTables.TableP.TryGetValue(nodeName3, out num3))
					{
						switch (num3)
						{
							case 0:
								returnString += this.CloseScriptWrapper();
								this.BaseTemplate = null;
								break;
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
							case 7:
							case 8:
							case 9:
							case 10:
							case 11:
								// A standalone item closes the wrapper that the first pass opened
								// for it, so wrappers stay paired only while BaseTemplate keeps
								// the same null state across both passes.
								if (this.BaseTemplate == null)
								{
									returnString += this.CloseScriptWrapper();
								}
								break;
						}
					}
				}
			}

			return returnString;
		}

		/// <summary>
		/// Builds one section's markup from its children of one particular type. Feedback from all
		/// of those children is gathered into one block that is written after every child has been
		/// written. Depending on setting 557, the markup is either returned or moved into
		/// outputBuffer.
		/// </summary>
		private string BuildSection(string sectionText, XmlNode node_p)
		{
			string returnString = "";
			returnString = returnString + StringTable.StringTable.Get(18864) + sectionText + StringTable.StringTable.Get(18894);
			returnString += StringTable.StringTable.Get(18932);
			returnString += StringTable.StringTable.Get(18966);

			string feedbackText = "";
			XmlNode expectedResultID = this.xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.Get(9326));
			XmlNodeList child_Nodes = node_p.SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;

			for(int i=0;i < child_Nodes.Count;i++)
			{
				string nodeName = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value;
				if (nodeName != null && nodeName == StringTable.StringTable.Get(9056))
				{
					string identifier = child_Nodes.Item(i).Attributes[StringTable.StringTable.Get(6952)].Value;
					string fixedValue = StringTable.StringTable.Get(970);
					string orientation = StringTable.StringTable.Get(18992);
					// If reading either setting fails, both stay at their defaults. Each setting
					// counts as on only when its lowercased text equals the table entry.
					try
					{
						fixedValue = GetPropertyText(child_Nodes.Item(i), expectedResultID, 545).ToLower().Equals(StringTable.StringTable.Get(2092)) ? StringTable.StringTable.Get(2092) : StringTable.StringTable.Get(970);
						orientation = GetPropertyText(child_Nodes.Item(i), expectedResultID, 544).ToLower().Equals(StringTable.StringTable.Get(2092)) ? StringTable.StringTable.Get(19002) : StringTable.StringTable.Get(18992);
					}
					catch
					{
					}

					bool hasFeedback = false;
					XmlNodeList child_Nodes2 = child_Nodes.Item(i).SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;

					// Feedback entries are added to feedbackText, which is shared by all children
					// of the section, and hasFeedback makes this child reference its identifier.
					for(int j=0;j < child_Nodes2.Count;j++)
					{
						string nodeName2 = child_Nodes2.Item(j).Attributes[StringTable.StringTable.Get(1816)].Value;
						if (nodeName2 != null && nodeName2 == StringTable.StringTable.Get(19010))
						{
							hasFeedback = true;
							feedbackText = feedbackText + StringTable.StringTable.Get(19028) + fixedValue + StringTable.StringTable.Get(16596) + identifier + StringTable.StringTable.Get(19086);
							feedbackText += this.RenderNodeBody(child_Nodes2.Item(j));
							feedbackText += StringTable.StringTable.Get(19106);
						}
					}

					returnString = returnString + StringTable.StringTable.Get(19154) + orientation + StringTable.StringTable.Get(16856);
					if (hasFeedback)
					{
						returnString = returnString + StringTable.StringTable.Get(19208) + identifier + StringTable.StringTable.Get(19268);
					}

					// The grandchildren are scanned once for each kind of entry, so the output
					// groups them by kind and does not follow their document order.
					for(int k=0;k < child_Nodes2.Count;k++)
					{
						string nodeName4 = child_Nodes2.Item(k).Attributes[StringTable.StringTable.Get(1816)].Value;
						if (nodeName4 != null && nodeName4 == StringTable.StringTable.Get(19278))
						{
							string textLabel = GetPropertyText(child_Nodes2.Item(k), expectedResultID, 554);
							// An empty label is given a fixed default, and one specific value text
							// is cleared to "".
							if (textLabel.Equals(""))
							{
								textLabel = StringTable.StringTable.Get(19294);
							}
							string valueText = "";
							try
							{
								valueText = GetPropertyText(child_Nodes2.Item(k), expectedResultID, 555);
								if (valueText.Equals(StringTable.StringTable.Get(19328)))
								{
									valueText = "";
								}
							}
							catch
							{
							}
							// The markup form depends on whether the label matches answer text
							// that a section stored in ValueCache. This includes the current
							// section, whose text was added just before this method was called.
							if (this.ValueCache.ContainsKey(textLabel))
							{
								returnString += StringTable.StringTable.Get(19342);
								returnString += EscapeAttribute(textLabel);
								returnString += StringTable.StringTable.Get(19378);
								returnString += EscapeAttribute(valueText);
								returnString += StringTable.StringTable.Get(19268);
							}	
							else
							{
								returnString += StringTable.StringTable.Get(19342);
								returnString += EscapeAttribute(textLabel);
								returnString += StringTable.StringTable.Get(19444);
								returnString += EscapeAttribute(valueText);
								returnString += StringTable.StringTable.Get(19268);
							}
						}
					}
					
					returnString += StringTable.StringTable.Get(19516);
					for(int m=0;m < child_Nodes2.Count;m++)
					{
						string nodeName8 = child_Nodes2.Item(m).Attributes[StringTable.StringTable.Get(1816)].Value;
						if (nodeName8 != null && nodeName8 == StringTable.StringTable.Get(19558))
						{
							returnString += this.RenderTagMarkup(child_Nodes2.Item(m));
						}
					}
					returnString += StringTable.StringTable.Get(19588);
					returnString += StringTable.StringTable.Get(19634);
				}
			}

			// The combined feedback from every child of the section goes here, after all of the
			// children's markup.
			returnString += StringTable.StringTable.Get(19670);
			returnString += feedbackText;
			returnString += StringTable.StringTable.Get(19706);

			bool strustExport = false;
			try
			{
				strustExport = GetPropertyText(node_p, expectedResultID, 557).ToLower().Equals(StringTable.StringTable.Get(2092));
			}
			catch
			{
			}
			// When setting 557 is on, the markup is appended to outputBuffer and this method
			// returns "". A failed read counts as off.
			if (strustExport)
			{
				this.outputBuffer += returnString;
				returnString = "";
			}
			// In bulk format the method also returns "", but markup that was already moved to
			// outputBuffer above stays there.
			if (this.IsBulkFormat)
			{
				returnString = "";
			}
			return returnString;
		}

		/// <summary>
		/// Calls RenderChildNodes with false and null, and returns its result unchanged.
		/// BuildMediaItem and BuildSection use it for choice and feedback bodies.
		/// </summary>
		private string RenderNodeBody(XmlNode objRoot)
		{
			return RenderChildNodes(objRoot, false, null);
		}
	}
}
