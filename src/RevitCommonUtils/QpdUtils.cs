using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Autodesk.Revit.DB;

namespace Welvidor.RevitCommonUtils
{
    // The product database, two XML files opened into a CQbase handle. The DDQ file holds the part classes: the
    // family attributes each gives the products that don't set them (any attribute but id) and the air arrow
    // symbol of air products:
    //   <DDQ version="..."> <PartClass id="201" category="101" geometry="1"> <AirArrow>symbol</AirArrow> </PartClass> </DDQ>
    // The QPD file holds the products, lengths in millimetres:
    //   <QPD ddq="version of its DDQ">
    //     <Product class="301" id="..." code="..." category="220" family="..." symbol="..." twoD="2D file" device="..."
    //         host="100 level | 200 face" geometry="1 static | 2 parametric" sizingMode="..." params="name=value;..."
    //         pipeSize="..." heatingPipeSize="..." coolingPipeSize="..." kfactor="..." releaseTemperature="..."
    //         responseTime="..." subType="..." supplyMains="..." returnMains="...">
    //       <Size length="..." width="..." height="..."/>  <Duct d="..."/> or <Duct w="..." h="..."/>
    //       <Connector type="321" x="..." y="..." z="..." dx="..." dy="..." dz="..." d="..."/>  (w and h: rectangular)
    //       <OperatingRange type="1" radius="r1 r2 r3" angle="angle direction"/>
    //       <Symbol orientation="..." template="symbolTemplateType name" scale="1">
    //         <Line x1 y1 x2 y2/> <Arc x1 y1 x2 y2 x3 y3/> <Circle x1 y1 r/> <Fill><Loop>curves</Loop>...</Fill>
    //         <Text x y angle size h="LEFT|CENTER|RIGHT" v="TOP|MIDDLE|BOTTOM">text</Text> <Label tag="..." ...>text</Label>
    //       </Symbol>
    //     </Product>
    //   </QPD>
    public static class QpdUtils
    {
        // The part classes a product description names
        private static readonly Dictionary<string, int> s_partClassIds = new Dictionary<string, int>
        {
            { "SupplyAirTerminal", 201 }, { "ExtractAirTerminal", 202 }, { "Damper", 203 }, { "FireDamper", 204 },
            { "Silencer", 205 }, { "Fan", 206 }, { "OutdoorAirTerminal", 207 }, { "ExhaustAirTerminal", 208 },
            { "AirHandlingUnit", 209 }, { "ChilledBeam", 210 }, { "FanCoil", 211 },
            { "RadiatorHW", 301 }, { "RadiatorWH", 302 }, { "PipeDevice", 303 }, { "Manifold", 304 },
            { "Sprinkler", 305 }, { "SewerPoint", 306 }, { "PipeComponent", 307 }, { "SewerComponent", 308 },
            { "WaterPoint", 309 }, { "GasComponent", 310 }, { "GasDevice", 311 },
            { "ElectricalBox", 501 }, { "DistributionPanel", 502 }, { "ElectricalDevice", 503 }, { "DistributionBoard", 504 },
            { "LightingFixture", 601 }
        };

        // The rfa categories of the products
        private static readonly Dictionary<int, BuiltInCategory> s_categories = new Dictionary<int, BuiltInCategory>
        {
            { 101, BuiltInCategory.OST_DuctTerminal }, { 103, BuiltInCategory.OST_DuctAccessory },
            { 201, BuiltInCategory.OST_PipeAccessory }, { 203, BuiltInCategory.OST_PlumbingFixtures },
            { 204, BuiltInCategory.OST_Sprinklers }, { 220, BuiltInCategory.OST_MechanicalEquipment },
            { 301, BuiltInCategory.OST_ElectricalFixtures }, { 302, BuiltInCategory.OST_DataDevices },
            { 303, BuiltInCategory.OST_FireAlarmDevices }, { 304, BuiltInCategory.OST_CommunicationDevices },
            { 305, BuiltInCategory.OST_NurseCallDevices }, { 306, BuiltInCategory.OST_SecurityDevices },
            { 307, BuiltInCategory.OST_LightingDevices }, { 308, BuiltInCategory.OST_LightingFixtures },
            { 309, BuiltInCategory.OST_ElectricalEquipment }
        };

        // An opened database: both files, and the native blocks it has handed out and frees on closing
        internal class CQpdDatabase
        {
            internal XmlDocument ddq = new XmlDocument();
            internal XmlDocument qpd = new XmlDocument();
            internal string qpdFolder;
            internal List<IntPtr> blocks = new List<IntPtr>();
        }

        /// <summary>
        /// Opens the database into qb; false when a file can't be read or, with checkVersion, when the QPD file
        /// was made for another DDQ version. closeQb releases it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool openQb(CQbase* qb, string ddqFile, string qpdFile, [MarshalAs(UnmanagedType.U1)] bool checkVersion)
        {
            CQpdDatabase db = new CQpdDatabase();
            try
            {
                db.ddq.Load(ddqFile);
                db.qpd.Load(qpdFile);
            }
            catch (Exception)
            {
                return false;
            }
            if (checkVersion && db.qpd.DocumentElement.GetAttribute("ddq") != db.ddq.DocumentElement.GetAttribute("version"))
            {
                return false;
            }
            db.qpdFolder = Path.GetDirectoryName(Path.GetFullPath(qpdFile));
            qb->database = GCHandle.ToIntPtr(GCHandle.Alloc(db));
            return true;
        }

        public static unsafe void closeQb(CQbase* qb)
        {
            CQpdDatabase db = database(qb);
            if (db == null)
            {
                return;
            }
            foreach (IntPtr block in db.blocks)
            {
                Module1.delete((void*)block);
            }
            GCHandle.FromIntPtr(qb->database).Free();
            qb->database = IntPtr.Zero;
        }

        /// <summary>
        /// The id of a part class by its name, 0 for a name it doesn't know.
        /// </summary>
        public static int partClassNameToId(string partClassName)
        {
            int id;
            if (partClassName == null || !s_partClassIds.TryGetValue(partClassName, out id))
            {
                return 0;
            }
            return id;
        }

        public static BuiltInCategory getBuiltInCategory(int rfaCategory)
        {
            BuiltInCategory category;
            if (!s_categories.TryGetValue(rfaCategory, out category))
            {
                return BuiltInCategory.INVALID;
            }
            return category;
        }

        /// <summary>
        /// Gives the product the family attributes of its part class that it doesn't set itself; false when
        /// the database holds no such product of that part class, or no such part class.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool copyFamilyAttributes(CQbase* qb, int partClassId, string productId)
        {
            XmlElement productElem = product(qb, partClassId, productId);
            XmlElement partClassElem = partClass(qb, partClassId);
            if (productElem == null || partClassElem == null)
            {
                return false;
            }
            foreach (XmlAttribute a in partClassElem.Attributes)
            {
                if (a.Name != "id" && !productElem.HasAttribute(a.Name))
                {
                    productElem.SetAttribute(a.Name, a.Value);
                }
            }
            return true;
        }

        //==================================================================
        // Reading the database
        //==================================================================

        internal static unsafe CQpdDatabase database(CQbase* qb)
        {
            if (qb == null || qb->database == IntPtr.Zero)
            {
                return null;
            }
            return (CQpdDatabase)GCHandle.FromIntPtr(qb->database).Target;
        }

        internal static unsafe string versionId(CQbase* qb)
        {
            CQpdDatabase db = database(qb);
            return db == null ? null : db.ddq.DocumentElement.GetAttribute("version");
        }

        internal static unsafe XmlElement partClass(CQbase* qb, int partClassId)
        {
            CQpdDatabase db = database(qb);
            if (db == null)
            {
                return null;
            }
            foreach (XmlElement e in db.ddq.DocumentElement.SelectNodes("PartClass"))
            {
                if (e.GetAttribute("id") == partClassId.ToString())
                {
                    return e;
                }
            }
            return null;
        }

        internal static unsafe XmlElement product(CQbase* qb, int partClassId, string productId)
        {
            CQpdDatabase db = database(qb);
            if (db == null)
            {
                return null;
            }
            foreach (XmlElement e in db.qpd.DocumentElement.SelectNodes("Product"))
            {
                if (e.GetAttribute("class") == partClassId.ToString() && e.GetAttribute("id") == productId)
                {
                    return e;
                }
            }
            return null;
        }

        // A number attribute, 0 when absent
        internal static double number(XmlElement e, string name)
        {
            return e == null ? 0.0 : StaticUtils.StringToDouble(e.GetAttribute(name));
        }

        // The 2D file of a product, found beside the QPD file when its name is relative
        internal static unsafe string twoDFilename(CQbase* qb, XmlElement product)
        {
            string name = product.GetAttribute("twoD");
            if (name == "" || Path.IsPathRooted(name))
            {
                return name;
            }
            return Path.Combine(database(qb).qpdFolder, name);
        }

        // The product's connector of that type
        internal static XmlElement connector(XmlElement product, int typeId)
        {
            foreach (XmlElement c in product.SelectNodes("Connector"))
            {
                if (c.GetAttribute("type") == typeId.ToString())
                {
                    return c;
                }
            }
            return null;
        }

        // A connector as the family gets it: its position in feet, its direction as a unit vector
        internal static CRevFamilyConnector newConnector(XmlElement c)
        {
            XYZ origin = CQmdToRfaUtils.MmToFeetXyz(number(c, "x"), number(c, "y"), number(c, "z"));
            XYZ direction = new XYZ(number(c, "dx"), number(c, "dy"), number(c, "dz")).Normalize();
            return new CRevFamilyConnector((int)number(c, "type"), origin, direction, number(c, "d"));
        }

        // The size of the product's shape, null when it has none; the product family frees it
        internal static unsafe CQpdSize* shapeSize(XmlElement product)
        {
            XmlElement e = product["Size"];
            if (e == null)
            {
                return null;
            }
            CQpdSize* size = (CQpdSize*)Marshal.AllocHGlobal(sizeof(CQpdSize));
            size->length = (float)number(e, "length");
            size->width = (float)number(e, "width");
            size->height = (float)number(e, "height");
            return size;
        }

        // The size of the product's duct, null when it has none; the product family frees it
        internal static unsafe CQpdDuctSize* ductSize(XmlElement product)
        {
            XmlElement e = product["Duct"];
            if (e == null)
            {
                return null;
            }
            CQpdDuctSize* size = (CQpdDuctSize*)Marshal.AllocHGlobal(sizeof(CQpdDuctSize));
            size->diameter = (float)number(e, "d");
            size->width = (float)number(e, "w");
            size->height = (float)number(e, "h");
            return size;
        }

        // Numbers separated by spaces, null for none; the database frees them on closing
        internal static unsafe CFloatArray* floatArray(CQbase* qb, string text)
        {
            string[] items = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0)
            {
                return null;
            }
            CFloatArray* array = (CFloatArray*)Marshal.AllocHGlobal(sizeof(CFloatArray) + items.Length * sizeof(float));
            database(qb).blocks.Add((IntPtr)array);
            array->count = items.Length;
            array->values = (float*)(array + 1);
            for (int i = 0; i < items.Length; i++)
            {
                array->values[i] = (float)StaticUtils.StringToDouble(items[i]);
            }
            return array;
        }

        /// <summary>
        /// The 2D symbol model of a symbol element, null for none; its owner frees it with Module1.DestroySymbolModel.
        /// </summary>
        internal static unsafe CMcSymbolModel* symbolModel(XmlElement symbol)
        {
            if (symbol == null)
            {
                return null;
            }
            List<XmlElement> curves = new List<XmlElement>();
            List<int> shapes = new List<int>();
            List<int> loops = new List<int>();
            List<XmlElement> texts = new List<XmlElement>();
            int chars = 0;
            int shape = 0;
            foreach (XmlElement e in symbol.ChildNodes.OfType<XmlElement>())
            {
                if (e.Name == "Fill")
                {
                    int loop = 0;
                    foreach (XmlElement l in e.SelectNodes("Loop"))
                    {
                        foreach (XmlElement c in l.ChildNodes.OfType<XmlElement>())
                        {
                            curves.Add(c);
                            shapes.Add(shape);
                            loops.Add(loop);
                        }
                        loop++;
                    }
                    shape++;
                }
                else if (e.Name == "Text" || e.Name == "Label")
                {
                    texts.Add(e);
                    chars += e.InnerText.Length + 1 + (e.Name == "Label" ? e.GetAttribute("tag").Length + 1 : 0);
                }
                else
                {
                    curves.Add(e);
                    shapes.Add(-1);
                    loops.Add(0);
                }
            }
            int size = sizeof(CMcSymbolModel) + curves.Count * sizeof(CMcCurve) + texts.Count * sizeof(CMcText) + chars * sizeof(char);
            CMcSymbolModel* model = (CMcSymbolModel*)Marshal.AllocHGlobal(size);
            model->orientation = (int)number(symbol, "orientation");
            model->templateType = symbol.HasAttribute("template") ? (int)Enum.Parse(typeof(Welvidor.SymbolUtils.symbolTemplateType), symbol.GetAttribute("template")) : 0;
            model->scale = symbol.HasAttribute("scale") ? (short)number(symbol, "scale") : (short)1;
            model->curveCount = curves.Count;
            model->curves = (CMcCurve*)(model + 1);
            model->textCount = texts.Count;
            model->texts = (CMcText*)(model->curves + curves.Count);
            char* pool = (char*)(model->texts + texts.Count);
            for (int i = 0; i < curves.Count; i++)
            {
                XmlElement c = curves[i];
                CMcCurve* curve = model->curves + i;
                curve->kind = c.Name == "Line" ? 1 : c.Name == "Arc" ? 2 : 3;
                curve->shape = shapes[i];
                curve->loop = loops[i];
                curve->x1 = number(c, "x1");
                curve->y1 = number(c, "y1");
                curve->x2 = curve->kind == 3 ? number(c, "r") : number(c, "x2");
                curve->y2 = number(c, "y2");
                curve->x3 = number(c, "x3");
                curve->y3 = number(c, "y3");
            }
            for (int i = 0; i < texts.Count; i++)
            {
                XmlElement t = texts[i];
                CMcText* text = model->texts + i;
                text->x = number(t, "x");
                text->y = number(t, "y");
                text->angle = number(t, "angle");
                text->size = number(t, "size");
                text->hAlign = (int)Enum.Parse(typeof(TextAlignFlags), "TEF_ALIGN_" + (t.HasAttribute("h") ? t.GetAttribute("h") : "LEFT"));
                text->vAlign = (int)Enum.Parse(typeof(TextAlignFlags), "TEF_ALIGN_" + (t.HasAttribute("v") ? t.GetAttribute("v") : "BOTTOM"));
                text->text = copyText(ref pool, t.InnerText);
                text->tag = t.Name == "Label" ? copyText(ref pool, t.GetAttribute("tag")) : null;
            }
            return model;
        }

        // Copies the text, ended by a 0, to the pool and moves the pool past it
        private static unsafe char* copyText(ref char* pool, string s)
        {
            char* start = pool;
            foreach (char ch in s)
            {
                *pool++ = ch;
            }
            *pool++ = '\0';
            return start;
        }
    }
}
