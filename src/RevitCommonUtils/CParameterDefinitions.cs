/*
 * Loads, stores and queries a set of shared and family parameter definitions kept as XML. Reading
 * walks SharedParameter and FamilyParameter elements, turns each one's child elements into a
 * CParameter through readParam, and appends the result to the matching list. Writing appends
 * FamilyParameters and SharedParameters wrapper elements in a layout the reader accepts. The
 * getSharedParameters and getFamilyParameters overloads select the parameters bound to a category
 * or part class for a given isProject flag, calling applyBindingProperties on each hit. Open,
 * write and save failures are shown in a message box and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.DB;

namespace Welvidor.RevitCommonUtils
{
    public partial class CParameterDefinitions : IDisposable
    {
        /// <summary>
        /// Filled by readXML, which appends without clearing, so reading two files into one
        /// instance combines their parameters.
        /// </summary>
        private List<CSharedParam> m_sharedParameters;
        private List<CFamilyParameter> m_familyParameters;

        public CParameterDefinitions()
        {
            m_sharedParameters = new List<CSharedParam>();
            m_familyParameters = new List<CFamilyParameter>();
        }

        public List<CSharedParam> sharedParameters
        {
            get { return m_sharedParameters; }
            set { m_sharedParameters = value; }
        }
        public List<CFamilyParameter> familyParameters
        {
            get { return m_familyParameters; }
            set { m_familyParameters = value; }
        }
        /// <summary>
        /// Returns the shared parameters that have a part class binding with this id and this
        /// isProject flag; an empty list means none match. The entries are the same objects held in
        /// m_sharedParameters, so whatever applyBindingProperties sets stays on the stored
        /// parameter after the call. A parameter with two matching bindings is added twice, once
        /// per binding, in binding order.
        /// </summary>
        public List<CSharedParam> getSharedParameters(int partClassId, bool isProject)
        {
            List<CSharedParam> pars = new List<CSharedParam>();
            CSharedParam par = null;
            CPartClassBinding cPartClassBind = null;

            foreach (CSharedParam sharedParam in m_sharedParameters)
            {
                par = sharedParam;
                foreach (CPartClassBinding partClass in sharedParam.definition.partClassBinding)
                {
                    cPartClassBind = partClass;
                    if (cPartClassBind.partClassId == partClassId && cPartClassBind.isProject == isProject)
                    {
                        par.applyBindingProperties(cPartClassBind);
                        pars.Add(par);
                    }
                }
            }

            return pars;
        }
        /// <summary>
        /// Same selection as the part class overload, but matched on BuiltInCategory and isProject
        /// in each parameter's categoryBinding list.
        /// </summary>
        public List<CSharedParam> getSharedParameters(BuiltInCategory category, bool isProject)
        {
            List<CSharedParam> pars = new List<CSharedParam>();
            CSharedParam par = null;
            CCategoryBinding cCategoryBind = null;

            foreach (CSharedParam param in m_sharedParameters)
            {
                par = param;
                foreach (CCategoryBinding cat in param.definition.categoryBinding)
                {
                    cCategoryBind = cat;
                    if (cCategoryBind.category == category && cCategoryBind.isProject == isProject)
                    {
                        par.applyBindingProperties(cCategoryBind);
                        pars.Add(par);
                    }
                }
            }

            return pars;
        }
        /// <summary>
        /// Family parameter counterpart of the part class query; it returns the same objects held
        /// in m_familyParameters, and each matching binding triggers one applyBindingProperties
        /// call and one Add.
        /// </summary>
        public List<CFamilyParameter> getFamilyParameters(int partClassId, bool isProject)
        {
            List<CFamilyParameter> pars = new List<CFamilyParameter>();
            CFamilyParameter par = null;
            CPartClassBinding cPartClassBind = null;

            foreach (CFamilyParameter param in m_familyParameters)
            {
                par = param;
                foreach (CPartClassBinding partClass in param.definition.partClassBinding)
                {
                    cPartClassBind = partClass;
                    if (cPartClassBind.partClassId == partClassId && cPartClassBind.isProject == isProject)
                    {
                        par.applyBindingProperties(cPartClassBind);
                        pars.Add(par);
                    }
                }
            }

            return pars;
        }
        /// <summary>
        /// Family parameter counterpart of the category query, with the same duplicate and
        /// shared-object behaviour.
        /// </summary>
        public List<CFamilyParameter> getFamilyParameters(BuiltInCategory category, bool isProject)
        {
            List<CFamilyParameter> pars = new List<CFamilyParameter>();
            CFamilyParameter par = null;
            CCategoryBinding cCategoryBind = null;

            foreach (CFamilyParameter param in m_familyParameters)
            {
                par = param;
                foreach (CCategoryBinding cat in param.definition.categoryBinding)
                {
                    cCategoryBind = cat;
                    if (cCategoryBind.category == category && cCategoryBind.isProject == isProject)
                    {
                        par.applyBindingProperties(cCategoryBind);
                        pars.Add(par);
                    }
                }
            }

            return pars;
        }
        /// <summary>
        /// Fills both lists from an opened parser and returns true whenever nothing throws. An
        /// Enum.Parse inside readParam that meets an unknown name throws out of this method,
        /// leaving the lists with whatever was added before it.
        /// </summary>
        private bool readXML(CXmlParser xml)
        {
            XPathNavigator nav = null;
            CFamilyParameter fParam;
            CSharedParam sParam = null;
            fParam = null;

            nav = xml.navigatorToElement("//SharedParameter");
            if (nav != null)
            {
                // Starting from the node navigatorToElement returns, the loop visits that node and
                // its following siblings, so only SharedParameter elements sharing a parent with
                // it are read. Other sibling nodes fail the name check and are skipped, and
                // elements without child nodes give null and are not added.
                do
                {
                    if (nav.LocalName.Equals("SharedParameter"))
                    {
                        sParam = readSharedParam(nav);
                        if (sParam != null)
                        {
                            m_sharedParameters.Add(sParam);
                        }
                    }
                } while (nav.MoveToNext());
            }

            // Family parameters are read in a second, independent pass, so the order of the
            // wrapper elements in the file does not matter.
            nav = xml.navigatorToElement("//FamilyParameter");
            if (nav != null)
            {
                do
                {
                    if (nav.LocalName.Equals("FamilyParameter"))
                    {
                        fParam = readFamilyParam(nav);
                        if (fParam != null)
                        {
                            m_familyParameters.Add(fParam);
                        }
                    }
                } while (nav.MoveToNext());
            }

            return true;
        }

        /// <summary>
        /// Opens XML from a reader; on failure the parser's error text is shown and false is
        /// returned before any parsing. The using block disposes the parser on every exit path,
        /// including the early return.
        /// </summary>
        public bool readXML(TextReader textReader)
        {
            bool result = true;

            using (CXmlParser xml = new CXmlParser())
            {
                if (xml.openXmlForRead(textReader) == false)
                {
                    MessageBox.Show(xml.errorDesc(), "XML error:",
                                    MessageBoxButtons.OK);
                    return false;
                }
                result = readXML(xml);
            }

            return result;
        }
        /// <summary>
        /// File path variant with the same failure handling as the TextReader overload.
        /// </summary>
        public bool readXML(string filePath)
        {
            bool result = true;

            using (CXmlParser xml = new CXmlParser())
            {
                if (xml.openXmlForRead(filePath) == false)
                {
                    MessageBox.Show(xml.errorDesc(), "XML error:",
                                    MessageBoxButtons.OK);
                    return false;
                }
                result = readXML(xml);
            }

            return result;
        }
        /// <summary>
        /// Writes both lists to filePath after passing "Parameters" to createXmlFile. A list with
        /// no entries produces no wrapper element at all. Any exception while writing is shown and
        /// returns false without saving the file.
        /// </summary>
        public bool writeXML(string filePath)
        {
            System.Xml.XmlWriter paramXml;            
            using (CXmlParser xml = new CXmlParser())
            {
                if (xml.createXmlFile("Parameters") == false)
                {
                    MessageBox.Show(xml.errorDesc(), "XML error:",
                                        MessageBoxButtons.OK);   
                    return false;
                }
                try
                {
                    // AppendChild on an XPathNavigator gives a writer that adds nodes after the
                    // current node's existing children. They become part of the document when the
                    // writer is closed, which is why Flush and Close come before saveXmlFile.
                    paramXml = xml.navigator.AppendChild();

                    if (familyParameters.Count != 0)
                    {
                        paramXml.WriteStartElement("FamilyParameters");
                        foreach (CFamilyParameter param in familyParameters)
                        {
                            writeFamilyParam(param, paramXml);
                        }
                        paramXml.WriteEndElement();
                    }

                    if (sharedParameters.Count != 0)
                    {
                        paramXml.WriteStartElement("SharedParameters");
                        foreach (CSharedParam param in sharedParameters)
                        {
                            writeSharedParam(param, paramXml);
                        }
                        paramXml.WriteEndElement();
                    }
                    paramXml.Flush();
                    paramXml.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "XML error:",
                                    MessageBoxButtons.OK);
                    return false;
                }
                // Save XML file
                if (xml.saveXmlFile(filePath) == false)
                {
                    MessageBox.Show(xml.errorDesc(), "XML error:",
                                    MessageBoxButtons.OK);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// nav must already sit on the first child node of a parameter element; the loop visits it
        /// and each following sibling, dispatching on the element name. Unknown names are ignored,
        /// and absent ones keep the constructor values. DataType and BuiltInParameterGroup go
        /// through Enum.Parse, which throws for a name the enum does not define.
        /// </summary>
        private void readParam(XPathNavigator nav, ref CParameter param)
        {
            XPathNavigator childNav = null;
            childNav = nav.CreateNavigator();
            do
            {
                if (childNav.LocalName.Equals("Name"))
                {
                    param.name = childNav.Value;
                }
                else if (childNav.LocalName.Equals("Description"))
                {
                    param.definition.description = childNav.Value;
                }
                else if (childNav.LocalName.Equals("Discipline"))
                {
                    param.definition.discipline = childNav.Value;
                }
                else if (childNav.LocalName.Equals("DataType"))
                {
                    param.type = (ParameterType)Enum.Parse(typeof(ParameterType), childNav.Value);
                }
                else if (childNav.LocalName.Equals("BuiltInParameterGroup"))
                {
                    param.group = (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), childNav.Value);
                }
                else if (childNav.LocalName.Equals("ReleaseFirst"))
                {
                    param.definition.firstRelease = childNav.Value;
                }
                else if (childNav.LocalName.Equals("ReleaseUpdated"))
                {
                    param.definition.updatedRelease = childNav.Value;
                }
                else if (childNav.LocalName.Equals("ParameterValidity"))
                {
                    readParameterValidity(childNav, ref param);
                }
                else if (childNav.LocalName.Equals("BuiltInCategories"))
                {
                    readCategories(childNav, ref param);
                }
                else if (childNav.LocalName.Equals("PartClassIds"))
                {
                    readPartClasses(childNav, ref param);
                }
            } while (childNav.MoveToNext());
        }
        /// <summary>
        /// Returns null when the FamilyParameter element has no child nodes, so readXML skips it.
        /// Otherwise readParam fills the new object through its CParameter base, passed by ref as
        /// that type.
        /// </summary>
        private CFamilyParameter readFamilyParam(XPathNavigator nav)
        {
            XPathNavigator childNav;
            childNav = null;

            CFamilyParameter newParam = null;
            newParam = new CFamilyParameter();
            childNav = nav.CreateNavigator();
            if (childNav.MoveToFirstChild() == false) return null;
            CParameter param = newParam;
            readParam(childNav, ref param);
            return newParam;
        }
        /// <summary>
        /// Shared parameter counterpart of readFamilyParam, with the same null result for an
        /// element without children.
        /// </summary>
        private CSharedParam readSharedParam(XPathNavigator nav)
        {
            XPathNavigator childNav;
            childNav = null;

            CSharedParam newParam = null;
            newParam = new CSharedParam();
            childNav = nav.CreateNavigator();
            if (childNav.MoveToFirstChild() == false) return null;
            CParameter param = newParam;
            readParam(childNav, ref param);
            return newParam;
        }

        /// <summary>
        /// Each child of BuiltInCategories becomes one new CCategoryBinding, whatever its element
        /// name, and is appended after its attributes are read; an element with no children adds
        /// nothing.
        /// </summary>
        private void readCategories(XPathNavigator nav, ref CParameter param)
        {
            XPathNavigator childNav = null;
            CCategoryBinding cParamCat = null;

            childNav = nav.CreateNavigator();
            if (childNav.MoveToFirstChild() == false) return;
            do
            {
                cParamCat = new CCategoryBinding();
                CParameterBinding binding = cParamCat;
                readCategoryDefinition(childNav, ref binding);
                param.definition.categoryBinding.Add(cParamCat);
            } while (childNav.MoveToNext());
        }
        /// <summary>
        /// Mirrors readCategories for PartClassIds, creating one CPartClassBinding per child and
        /// reusing readCategoryDefinition, whose type checks make it apply PartClassId rather than
        /// BuiltInCategory here.
        /// </summary>
        private void readPartClasses(XPathNavigator nav, ref CParameter param)
        {
            XPathNavigator childNav = null;
            CPartClassBinding cPartClass = null;
            childNav = nav.CreateNavigator();
            if (childNav.MoveToFirstChild() == false) return;

            do
            {
                cPartClass = new CPartClassBinding();
                CParameterBinding binding = cPartClass;
                readCategoryDefinition(childNav, ref binding);
                param.definition.partClassBinding.Add(cPartClass);
            } while (childNav.MoveToNext());
        }
        /// <summary>
        /// Reads only the attributes of the binding element, in whatever order they appear.
        /// BuiltInCategory and PartClassId are applied only when the binding is of the matching
        /// derived type, so each is ignored on the other kind. Absent attributes keep the
        /// constructor defaults: false for both flags, empty strings for default value and formula,
        /// and INVALID or 0 for the key.
        /// </summary>
        private void readCategoryDefinition(XPathNavigator nav, ref CParameterBinding binding)
        {
            XPathNavigator childNav = null;
            CPartClassBinding partClassBinding = null;
            CCategoryBinding categoryBinding = null;
            childNav = nav.CreateNavigator();

            if (childNav.MoveToFirstAttribute())
            {
                do
                {
                    if (childNav.LocalName.Equals("BuiltInCategory"))
                    {
                        categoryBinding = binding as CCategoryBinding;
                        if (categoryBinding != null)
                        {
                            categoryBinding.category =
                                (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), childNav.Value);
                        }
                    }
                    else if (childNav.LocalName.Equals("PartClassId"))
                    {
                        partClassBinding = binding as CPartClassBinding;
                        if (partClassBinding != null)
                        {
                            partClassBinding.partClassId = childNav.ValueAsInt;
                        }
                    }
                    else if (childNav.LocalName.Equals("IsProject"))
                    {
                        // ValueAsBoolean follows XML Schema boolean rules, accepting "true",
                        // "false", "1" and "0"; writeCategories lowercases bool.ToString() so that
                        // the value reads back.
                        binding.isProject = childNav.ValueAsBoolean;
                    }
                    else if (childNav.LocalName.Equals("IsInstance"))
                    {
                        binding.isInstance = childNav.ValueAsBoolean;
                    }
                    else if (childNav.LocalName.Equals("DefaultValue"))
                    {
                        binding.defaultValueStr = childNav.Value;
                    }
                    else if (childNav.LocalName.Equals("Formula"))
                    {
                        binding.formula = childNav.Value;
                    }
                } while (childNav.MoveToNextAttribute());
            }
        }
        /// <summary>
        /// Creates a new list only when the ParameterValidity element has child nodes, replacing
        /// any list already on the definition. An empty element leaves paramValidity as it was,
        /// which is null for a freshly read parameter. Values are written as integers and
        /// Enum.Parse accepts digit strings, so &lt;Value&gt;2&lt;/Value&gt; becomes the
        /// parameterValidity whose value is 2.
        /// </summary>
        private void readParameterValidity(XPathNavigator nav, ref CParameter param)
        {
            XPathNavigator childNav = null;
            childNav = nav.CreateNavigator();
            if (childNav.MoveToFirstChild() == false) return;
            param.definition.paramValidity = new List<parameterValidity>();
            do
            {
                if (childNav.LocalName.Equals("Value"))
                {
                    parameterValidity newValue =
                        (parameterValidity)Enum.Parse(typeof(parameterValidity), childNav.Value);
                    param.definition.paramValidity.Add(newValue);
                }
            } while (childNav.MoveToNext());
        }
        /// <summary>
        /// Child order is the base fields, then ParameterValidity, then the binding lists;
        /// readParam dispatches by name, so reading does not depend on this order.
        /// </summary>
        private void writeFamilyParam(CFamilyParameter param, XmlWriter paramXml)
        {
            paramXml.WriteStartElement("FamilyParameter");
            writeParam(param, paramXml);
            writeParamValidity(param, paramXml);
            writeCategories(param, paramXml);
            paramXml.WriteEndElement();
        }
        /// <summary>
        /// Same layout as writeFamilyParam under a SharedParameter element, the name readXML
        /// searches for.
        /// </summary>
        private void writeSharedParam(CSharedParam param, XmlWriter paramXml)
        {
            paramXml.WriteStartElement("SharedParameter");
            writeParam(param, paramXml);
            writeParamValidity(param, paramXml);
            writeCategories(param, paramXml);
            paramXml.WriteEndElement();
        }
        /// <summary>
        /// DataType and BuiltInParameterGroup are written by enum name, the form readParam passes
        /// back to Enum.Parse.
        /// </summary>
        private void writeParam(CParameter param, XmlWriter paramXml)
        {
            paramXml.WriteElementString("Name", param.name);
            paramXml.WriteElementString("Description", param.definition.description);
            paramXml.WriteElementString("Discipline", param.definition.discipline);
            paramXml.WriteElementString("DataType", Enum.GetName(typeof(ParameterType), param.type));
            paramXml.WriteElementString("BuiltInParameterGroup", Enum.GetName(typeof(BuiltInParameterGroup), param.group));
            paramXml.WriteElementString("ReleaseFirst", param.definition.firstRelease);
            paramXml.WriteElementString("ReleaseUpdated", param.definition.updatedRelease);
        }

        /// <summary>
        /// Writes each binding as an element whose attributes readCategoryDefinition reads back; a
        /// list with no entries writes no wrapper element. Booleans are lowercased for the reader's
        /// ValueAsBoolean: isProject true gives "True", which is written as "true".
        /// </summary>
        private void writeCategories(CParameter param, XmlWriter paramXml)
        {
            CPartClassBinding cPartClass = null;
            CCategoryBinding cCategory = null;
            string tagValue; 

            if (param.definition.categoryBinding.Count != 0)
            {
                paramXml.WriteStartElement("BuiltInCategories");
                foreach (CCategoryBinding binding in param.definition.categoryBinding)
                {
                    cCategory = binding;
                    paramXml.WriteStartElement("BuiltInCategory");
                    paramXml.WriteAttributeString("BuiltInCategory",
                        Enum.GetName(typeof(BuiltInCategory), cCategory.category));
                    tagValue = cCategory.isProject.ToString().ToLower();
                    paramXml.WriteAttributeString("IsProject", tagValue);
                    tagValue = cCategory.isInstance.ToString().ToLower();
                    paramXml.WriteAttributeString("IsInstance", tagValue);
                    paramXml.WriteAttributeString("DefaultValue", cCategory.defaultValueStr);
                    paramXml.WriteAttributeString("Formula", cCategory.formula);
                    paramXml.WriteEndElement();
                }
                paramXml.WriteEndElement();
            }

            if (param.definition.partClassBinding.Count != 0)
            {
                paramXml.WriteStartElement("PartClassIds");
                
                foreach (CPartClassBinding binding in param.definition.partClassBinding)
                {
                    cPartClass = binding;
                    paramXml.WriteStartElement("PartClassId");
                    // The id is written in decimal, which readCategoryDefinition reads with
                    // ValueAsInt.
                    tagValue = cPartClass.partClassId.ToString();
                    paramXml.WriteAttributeString("PartClassId", tagValue);
                    tagValue = cPartClass.isProject.ToString().ToLower();
                    paramXml.WriteAttributeString("IsProject", tagValue);
                    tagValue = cPartClass.isInstance.ToString().ToLower();
                    paramXml.WriteAttributeString("IsInstance", tagValue);
                    paramXml.WriteAttributeString("DefaultValue", cPartClass.defaultValueStr);
                    paramXml.WriteAttributeString("Formula", cPartClass.formula);
                    paramXml.WriteEndElement();
                }
                paramXml.WriteEndElement();
            }
        }
        /// <summary>
        /// Skipped when paramValidity is null or empty, so a definition without validity values
        /// writes nothing and reads back with the list still null.
        /// </summary>
        private void writeParamValidity(CParameter param, XmlWriter paramXml)
        {
            if (param.definition.paramValidity != null && param.definition.paramValidity.Count != 0)
            {
                paramXml.WriteStartElement("ParameterValidity");
                foreach (parameterValidity validity in param.definition.paramValidity)
                {
                    int id = (int)validity;
                    paramXml.WriteElementString("Value", id.ToString());
                }
                paramXml.WriteEndElement();
            }
        }

        /// <summary>
        /// Has nothing to release; Dispose() calls it with true and then suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
