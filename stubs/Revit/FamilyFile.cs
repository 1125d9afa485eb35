// Stand-in for the Revit API: a family document saved as a plain XML file (a stand-in for .rfa).
// <Family category="OST_...">
//   <Subcategory parent="OST_..." name="..."/>
//   <Parameter name="..." type="Length" group="PG_..." instance="1" shared="0" guid="" formula="..." bip="...">
//     <Drives element="id" bip="..."/> or <Drives element="id" name="..."/>
//   </Parameter>
//   <Type name="..." current="1"><Value parameter="...">text</Value></Type>
//   <Element class="Autodesk.Revit.DB...." id="..." uid="..." name="..." category="OST_..." type="id" owner="1">
//     <P bip="..." | name="..." type="..." shared="1" guid="..." st="Double" ro="0">text</P>
//     ... data of the element's class ...
//   </Element>
// </Family>
// Ids and uids may be left out in hand-written files; the owner family's record is optional.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    internal static class FamilyFile
    {
        internal static void write(Document document, string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter w = XmlWriter.Create(path, settings))
            {
                writeFamily(document, w);
            }
        }

        internal static Document read(Application app, string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            Document doc = readFamily(app, xml.DocumentElement, Path.GetFileNameWithoutExtension(path));
            doc.setTitle(doc.Title, path);
            return doc;
        }

        // An independent copy of a family document (for EditFamily)
        internal static Document copy(Document document)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(text))
            {
                writeFamily(document, w);
            }
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(text.ToString());
            return readFamily(document.Application, xml.DocumentElement, document.Title);
        }

        internal static void writeFamily(Document doc, XmlWriter w)
        {
            w.WriteStartElement("Family");
            w.WriteAttributeString("category", doc.OwnerFamily.m_familyCategory.ToString());
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                Category c = doc.Settings.Categories.known(bic);
                if (c == null) continue;
                foreach (Category sub in c.SubCategories)
                {
                    w.WriteStartElement("Subcategory");
                    w.WriteAttributeString("parent", bic.ToString());
                    w.WriteAttributeString("name", sub.Name);
                    w.WriteEndElement();
                }
            }
            FamilyManager fm = doc.FamilyManager;
            foreach (FamilyParameter p in fm.m_parameters)
            {
                w.WriteStartElement("Parameter");
                w.WriteAttributeString("name", p.Definition.Name);
                w.WriteAttributeString("type", p.Definition.ParameterType.ToString());
                w.WriteAttributeString("group", p.Definition.ParameterGroup.ToString());
                if (p.Definition.BuiltInParameter != BuiltInParameter.INVALID)
                    w.WriteAttributeString("bip", p.Definition.BuiltInParameter.ToString());
                w.WriteAttributeString("instance", p.IsInstance ? "1" : "0");
                w.WriteAttributeString("shared", p.IsShared ? "1" : "0");
                w.WriteAttributeString("guid", p.GUID.ToString());
                if (p.Formula != null)
                    w.WriteAttributeString("formula", p.Formula);
                foreach (Parameter driven in p.m_associated)
                {
                    w.WriteStartElement("Drives");
                    w.WriteAttributeString("element", driven.Element.Id.ToString());
                    if (driven.Id != BuiltInParameter.INVALID)
                        w.WriteAttributeString("bip", driven.Id.ToString());
                    else
                        w.WriteAttributeString("name", driven.Definition.Name);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            foreach (FamilyType t in fm.m_types)
            {
                w.WriteStartElement("Type");
                w.WriteAttributeString("name", t.Name);
                if (t == fm.m_currentType)
                    w.WriteAttributeString("current", "1");
                foreach (KeyValuePair<FamilyParameter, object> v in t.m_values)
                {
                    if (!fm.m_parameters.Contains(v.Key)) continue;
                    w.WriteStartElement("Value");
                    w.WriteAttributeString("parameter", v.Key.Definition.Name);
                    w.WriteString(valueText(v.Value));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            foreach (Element e in doc.elements)
                writeElement(e, w);
            w.WriteEndElement();
        }

        private static void writeElement(Element e, XmlWriter w)
        {
            w.WriteStartElement("Element");
            w.WriteAttributeString("class", e.GetType().FullName);
            w.WriteAttributeString("id", e.Id.ToString());
            w.WriteAttributeString("uid", e.UniqueId);
            w.WriteAttributeString("name", e.m_name);
            w.WriteAttributeString("category", e.m_category.ToString());
            w.WriteAttributeString("type", e.m_typeId.ToString());
            Family f = e as Family;
            if (f != null && f.m_isOwner)
                w.WriteAttributeString("owner", "1");
            e.writeAttributes(w);
            foreach (Parameter p in e.m_parameters)
            {
                w.WriteStartElement("P");
                if (p.Id != BuiltInParameter.INVALID)
                    w.WriteAttributeString("bip", p.Id.ToString());
                else
                {
                    w.WriteAttributeString("name", p.Definition.Name);
                    w.WriteAttributeString("type", p.Definition.ParameterType.ToString());
                }
                w.WriteAttributeString("st", p.StorageType.ToString());
                w.WriteAttributeString("ro", p.IsReadOnly ? "1" : "0");
                if (p.IsShared)
                {
                    w.WriteAttributeString("shared", "1");
                    w.WriteAttributeString("guid", p.GUID.ToString());
                }
                w.WriteString(valueText(p.m_value));
                w.WriteEndElement();
            }
            e.writeData(w);
            w.WriteEndElement();
        }

        internal static Document readFamily(Application app, XmlElement root, string title)
        {
            Document doc = new Document(app, true, title);
            doc.OwnerFamily.m_familyCategory = category(root.GetAttribute("category"));
            foreach (XmlElement s in root.SelectNodes("Subcategory"))
                doc.Settings.Categories.NewSubcategory(doc.Settings.Categories[category(s.GetAttribute("parent"))], s.GetAttribute("name"));
            FamilyManager fm = doc.FamilyManager;
            foreach (XmlElement p in root.SelectNodes("Parameter"))
            {
                InternalDefinition d = new InternalDefinition(p.GetAttribute("name"), (ParameterType)Enum.Parse(typeof(ParameterType), p.GetAttribute("type")),
                    p.HasAttribute("group") ? (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), p.GetAttribute("group")) : BuiltInParameterGroup.INVALID,
                    p.HasAttribute("bip") ? builtIn(p.GetAttribute("bip")) : BuiltInParameter.INVALID);
                FamilyParameter fp = fm.add(new FamilyParameter(d, p.GetAttribute("instance") == "1", p.GetAttribute("shared") == "1",
                    p.HasAttribute("guid") ? new Guid(p.GetAttribute("guid")) : Guid.Empty));
                if (p.HasAttribute("formula"))
                    fp.m_formula = p.GetAttribute("formula");
            }
            foreach (XmlElement t in root.SelectNodes("Type"))
            {
                FamilyType type = new FamilyType(fm, t.GetAttribute("name"));
                foreach (XmlElement v in t.SelectNodes("Value"))
                {
                    FamilyParameter fp = fm.get_Parameter(v.GetAttribute("parameter"));
                    type.m_values[fp] = parseValue(fp.StorageType, v.InnerText);
                }
                fm.m_types.Add(type);
                if (t.GetAttribute("current") == "1" || fm.m_currentType == null)
                    fm.m_currentType = type;
            }
            foreach (XmlElement x in root.SelectNodes("Element"))
                readElement(doc, x);
            foreach (XmlElement p in root.SelectNodes("Parameter"))
            {
                FamilyParameter fp = fm.get_Parameter(p.GetAttribute("name"));
                foreach (XmlElement d in p.SelectNodes("Drives"))
                {
                    Element e = doc.GetElement(new ElementId(int.Parse(d.GetAttribute("element"))));
                    fp.m_associated.Add(d.HasAttribute("bip") ? e.get_Parameter(builtIn(d.GetAttribute("bip"))) : e.get_Parameter(d.GetAttribute("name")));
                }
            }
            return doc;
        }

        private static void readElement(Document doc, XmlElement x)
        {
            Element e;
            if (x.GetAttribute("owner") == "1")
            {
                e = doc.OwnerFamily;
                e.m_parameters.Clear();
            }
            else
            {
                Type cls = typeof(Element).Assembly.GetType(x.GetAttribute("class"), true);
                e = (Element)Activator.CreateInstance(cls, true);
                if (x.HasAttribute("name")) e.m_name = x.GetAttribute("name");
                if (x.HasAttribute("category")) e.m_category = category(x.GetAttribute("category"));
                if (x.HasAttribute("type")) e.m_typeId = new ElementId(int.Parse(x.GetAttribute("type")));
                if (x.HasAttribute("id"))
                    doc.addElement(e, int.Parse(x.GetAttribute("id")), x.HasAttribute("uid") ? x.GetAttribute("uid") : null);
                else
                    doc.addElement(e);
            }
            foreach (XmlElement p in x.SelectNodes("P"))
            {
                StorageType st = (StorageType)Enum.Parse(typeof(StorageType), p.GetAttribute("st"));
                Definition d;
                bool shared = p.GetAttribute("shared") == "1";
                if (p.HasAttribute("bip"))
                {
                    BuiltInParameter bip = builtIn(p.GetAttribute("bip"));
                    d = new InternalDefinition(bip.ToString(), ParameterType.Invalid, BuiltInParameterGroup.INVALID, bip);
                }
                else
                {
                    ParameterType type = (ParameterType)Enum.Parse(typeof(ParameterType), p.GetAttribute("type"));
                    d = shared ? (Definition)new ExternalDefinition(p.GetAttribute("name"), type, new Guid(p.GetAttribute("guid")))
                        : new InternalDefinition(p.GetAttribute("name"), type, BuiltInParameterGroup.INVALID, BuiltInParameter.INVALID);
                }
                e.m_parameters.Add(new Parameter(e, d, st, shared, p.GetAttribute("ro") == "1", parseValue(st, p.InnerText)));
            }
            e.readData(x);
        }

        internal static BuiltInCategory category(string text)
        {
            return string.IsNullOrEmpty(text) ? BuiltInCategory.INVALID : (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), text);
        }

        internal static BuiltInParameter builtIn(string text)
        {
            return (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), text);
        }

        internal static string valueText(object value)
        {
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            return value == null ? "" : value.ToString();
        }

        internal static object parseValue(StorageType storageType, string text)
        {
            switch (storageType)
            {
                case StorageType.Double: return double.Parse(text, CultureInfo.InvariantCulture);
                case StorageType.Integer: return int.Parse(text, CultureInfo.InvariantCulture);
                case StorageType.ElementId: return new ElementId(int.Parse(text, CultureInfo.InvariantCulture));
                case StorageType.String: return text;
            }
            return null;
        }

        internal static double number(XmlElement x, string attribute)
        {
            return double.Parse(x.GetAttribute(attribute), CultureInfo.InvariantCulture);
        }

        internal static XYZ point(string text)
        {
            double[] v = text.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(v[0], v[1], v[2]);
        }

        internal static string pointText(XYZ p)
        {
            return string.Join(" ", new[] { p.X, p.Y, p.Z }.Select(d => d.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    public partial class Element
    {
        // Data of the element's own class in its family-file record
        internal virtual void writeAttributes(XmlWriter w) { }
        internal virtual void writeData(XmlWriter w) { }
        internal virtual void readData(XmlElement x) { }
    }

    public partial class Family
    {
        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("familyCategory", m_familyCategory.ToString());
        }

        internal override void writeData(XmlWriter w)
        {
            if (!m_isOwner && m_definition != null)
                FamilyFile.writeFamily(m_definition, w);
        }

        internal override void readData(XmlElement x)
        {
            if (x.HasAttribute("familyCategory"))
                m_familyCategory = FamilyFile.category(x.GetAttribute("familyCategory"));
            XmlElement definition = x["Family"];
            if (definition != null)
                m_definition = FamilyFile.readFamily(m_document.Application, definition, m_name);
        }
    }

    public partial class FamilySymbol
    {
        internal override void writeAttributes(XmlWriter w) { w.WriteAttributeString("family", m_familyId.ToString()); }
        internal override void readData(XmlElement x) { m_familyId = new ElementId(int.Parse(x.GetAttribute("family"))); }
    }

    public partial class FamilyInstance
    {
        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("host", m_hostId.ToString());
            w.WriteAttributeString("view", m_viewId.ToString());
            w.WriteAttributeString("origin", FamilyFile.pointText(m_transform.Origin));
            w.WriteAttributeString("basisX", FamilyFile.pointText(m_transform.BasisX));
            w.WriteAttributeString("basisY", FamilyFile.pointText(m_transform.BasisY));
            w.WriteAttributeString("basisZ", FamilyFile.pointText(m_transform.BasisZ));
        }

        internal override void readData(XmlElement x)
        {
            if (x.HasAttribute("host")) m_hostId = new ElementId(int.Parse(x.GetAttribute("host")));
            if (x.HasAttribute("view")) m_viewId = new ElementId(int.Parse(x.GetAttribute("view")));
            if (x.HasAttribute("origin")) m_transform.Origin = FamilyFile.point(x.GetAttribute("origin"));
            if (x.HasAttribute("basisX")) m_transform.BasisX = FamilyFile.point(x.GetAttribute("basisX"));
            if (x.HasAttribute("basisY")) m_transform.BasisY = FamilyFile.point(x.GetAttribute("basisY"));
            if (x.HasAttribute("basisZ")) m_transform.BasisZ = FamilyFile.point(x.GetAttribute("basisZ"));
        }
    }

    public partial class View
    {
        internal override void writeAttributes(XmlWriter w) { w.WriteAttributeString("viewType", m_viewType.ToString()); }
        internal override void readData(XmlElement x)
        {
            if (x.HasAttribute("viewType"))
                m_viewType = (ViewType)Enum.Parse(typeof(ViewType), x.GetAttribute("viewType"));
        }
    }
}
