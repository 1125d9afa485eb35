/*
 * Converts air handling unit data between an XML file and Revit families. createUnitXmlFile writes
 * one Block per unit, with props, Connections and a gm_model. CreateFamilies walks the Blocks of a
 * file opened through the shared CXmlParser and has createFamilyFromBlock build, load and tag one
 * family type per Block. It then marks project information once. Each type stores its Block XML in
 * magiXML, so getConnector and getConnectorData can later match a placed connector to its
 * Connection by family-local position within 10 mm. The string helpers parse and format the comma-
 * or space-separated coordinates and sizes both sides use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Autodesk.Revit.ApplicationServices;

namespace Welvidor.RevitCommonUtils
{
    public partial class CAhuFamilyCreator : IDisposable
    {
        private Autodesk.Revit.ApplicationServices.Application m_app;
        private Document m_project;
        /// <summary>
        /// The folder handed to CFamilyBuilder for templates; CreateFamilies also derives the
        /// shared-parameter root from it.
        /// </summary>
        private string m_templateFolder;
        private string m_xmlFilePath;
        /// <summary>
        /// Opened only by CreateFamilies. createFamilyFromBlock navigates the same document and
        /// appends RevitBlockID to its Blocks. Dispose releases it.
        /// </summary>
        private CXmlParser m_xmlParser;

        /// <summary>
        /// Only stores its arguments and creates the parser; no file is opened and nothing in the
        /// project changes until CreateFamilies runs.
        /// </summary>
        public CAhuFamilyCreator(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Document project, string templateFolder, string xmlFilePath)
        {
            m_app = application;
            m_project = project;
            m_templateFolder = templateFolder;
            m_xmlFilePath = xmlFilePath;

            m_xmlParser = new CXmlParser();
        }

        /// <summary>
        /// Builds one family type per Block, in document order, and returns them. It is
        /// all-or-nothing for the result: the first Block that yields no type empties the list.
        /// Types from earlier Blocks stay loaded, because each committed in its own transaction. An
        /// unreadable file shows the parser's error and returns an empty list.
        /// </summary>
        public List<FamilySymbol> CreateFamilies()
        {
            List<FamilySymbol> familyList = null;
            string xpath;
            XPathNavigator node;
            int blockIndex;
            int familyIndex;
            string blockId;
            FamilySymbol familySymbol;
            ProjectInfo projectInfo;
            Transaction transaction;
            CSharedParams sharedParams;
            string dummyStr;
            string templateDrive;

            familySymbol = null;
            projectInfo = null;
            transaction = null;
            sharedParams = null;
            templateDrive = null;
            xpath = null;
            node = null;

            familyList = new List<FamilySymbol>();

            if(!m_xmlParser.openXmlFileForWrite(m_xmlFilePath))
            {
                MessageBox.Show(m_xmlParser.errorDesc(), "XML error:", MessageBoxButtons.OK);
            }
            else
            {
                blockId = "";
                // Block numbers and familyIndex both start at 1. familyIndex is passed by ref, so
                // the number settled for block 1 names every later block too.
                blockIndex = 1;
                familyIndex = 1;

                // A file with no Block gives no families.
                node = m_xmlParser.navigatorToElement("//Block");
                if(node == null)
                    return familyList;

                // MoveToNext with a name steps only to following sibling Block elements, so Blocks
                // nested at another level are not visited.
                do
                {
                    blockId = node.GetAttribute("id","");

                    familySymbol = createFamilyFromBlock(blockId, blockIndex, ref familyIndex);

                    // A failed Block aborts the whole run; the caller gets an empty list rather
                    // than a partial one.
                    if(familySymbol == null)
                    {
                        familyList.Clear();
                        return familyList;
                    }
                    familyList.Add(familySymbol);
                    blockIndex++;
                } while(node.MoveToNext("Block",""));

                /* Set project information */
                if(familyList.Count > 0)
                {
                    // Reached only when every Block produced a type, so project information is
                    // touched once per call, after all families are loaded.
                    projectInfo = m_project.ProjectInformation;

                    dummyStr = null;

                    // magiParamsCreated marks that the shared parameters were already set up. Only
                    // when reading it fails are they added, in one project transaction.
                    if(!StaticUtils.getParameter(projectInfo,ref dummyStr,"magiParamsCreated"))
                    {
                        transaction = new Transaction(m_project,"Set project parameters");

                        using(transaction)
                        {
                            transaction.Start();
                            // Every \FamilyTemplates in the path is removed, so a template folder
                            // ending in \FamilyTemplates gives its parent folder as the root for
                            // CSharedParams.
                            templateDrive = m_templateFolder.Replace("\\FamilyTemplates","");
                            using(sharedParams = new CSharedParams(m_project,m_app,templateDrive))
                            {
                                // The commit sits inside the CSharedParams scope. If something
                                // throws before it, the transaction is disposed uncommitted and
                                // its changes are rolled back.
                                sharedParams.setParameter(projectInfo,"","magiParamsCreated");
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            return familyList;
        }

        /// <summary>
        /// Builds the family of one Block of the unit XML and loads it into the project, in one
        /// project transaction: named by getFamilyName, made from the AHU template with a duct
        /// connector for each Connection (id by nextFreeConnectionID, position, direction and size
        /// in mm from its props), the block's parameters (addFamilyParams), and the block with its
        /// RevitBlockID in the type's magiXML, where getConnectorData reads it. Returns the
        /// project's type, or null when a connection can't be read or a step fails; the project is
        /// then rolled back.
        /// </summary>
        private unsafe FamilySymbol createFamilyFromBlock(string blockId, int blockIndex, ref int familyIndex)
        {
            XPathNavigator block = null;
            XPathNavigator connection = null;
            string familyName = "";
            string rfaParams = "";
            string suffix;
            short connectionID;
            int i;
            CGmPoint position;
            CGmVector direction;
            double width, height, depth;
            List<short> usedConnectionIDs = new List<short>();
            List<CRevFamilyConnector> connectors = new List<CRevFamilyConnector>();
            SortedList<int, double[]> sizes = new SortedList<int, double[]>();
            // Each connection's info attribute, keyed by its connection ID, handed to
            // CPluginAhuFamily.
            Dictionary<int, string> connectorParamNames = new Dictionary<int, string>();
            CPluginAhuFamily ahuFamily = null;
            CFamilyBuilder familyBuilder = null;
            Transaction transaction = null;
            FamilySymbol familySymbol = null;

            // The same Block CreateFamilies is on, found again by its id in the parser's document.
            block = m_xmlParser.navigatorToElement("//Block[@id='" + blockId + "']");
            // A clone, so stepping through Connections leaves block on the Block element for the
            // props and the RevitBlockID below.
            connection = block.CreateNavigator();
            if(connection.MoveToChild("Connection",""))
            {
                do
                {
                    // IDs come from a list that is fresh for each Block, so the first supply gets
                    // 221, the second 222 and the first extract 241. Because they are unique, they
                    // can key sizes and connectorParamNames without a duplicate-key throw.
                    connectionID = nextFreeConnectionID(ref usedConnectionIDs, connection.GetAttribute("type",""), connection.GetAttribute("system",""));
                    // Zeroed on each pass. convertStringToPoint and convertStringToVector fill
                    // only the components the text has, so a two-value text leaves z at 0.
                    position = new CGmPoint();
                    direction = new CGmVector();
                    // Any failure returns null before a transaction exists, so nothing in the
                    // project changes for this Block.
                    if(connectionID == 0 || !convertStringToPoint(propValue(connection, "Position"), &position) ||
                        !convertStringToVector(propValue(connection, "Direction"), &direction) ||
                        !convertStringToDimensions(propValue(connection, "Dimension"), &width, &height, &depth))
                        return null;
                    // The direction is normalized, so "0,0,5" and "0,0,1" give the same connector
                    // direction; the position goes through CQmdToRfaUtils.getXYZ.
                    connectors.Add(new CRevFamilyConnector(connectionID, CQmdToRfaUtils.getXYZ(&position), new XYZ(direction.x, direction.y, direction.z).Normalize(), 0));
                    sizes.Add(connectionID, new double[] { width, height });
                    connectorParamNames.Add(connectionID, connection.GetAttribute("info",""));
                } while(connection.MoveToNext("Connection",""));
            }

            // The connectors' sizes in mm, named as setConnectorParams reads them: in type id
            // order, suffixed from 1 when there are several; a round one (no height) by its radius.
            i = sizes.Count > 1 ? 1 : 0;
            foreach(KeyValuePair<int, double[]> size in sizes)
            {
                suffix = i == 0 ? "" : Convert.ToString(i);
                // Example: supply 221 at "400,0,0" and extract 241 at "500,300,0". i starts at 1,
                // giving ";MC_R1=200;MC_B2=500;MC_H2=300" (as DoubleToString formats the values),
                // and the leading ';' is trimmed when passed on. A single "400,0,0" connection
                // gives "MC_R=200".
                if(size.Value[1] == 0)
                    rfaParams = rfaParams + ";MC_R" + suffix + "=" + StaticUtils.DoubleToString(size.Value[0] / 2.0);
                else
                    rfaParams = rfaParams + ";MC_B" + suffix + "=" + StaticUtils.DoubleToString(size.Value[0]) + ";MC_H" + suffix + "=" + StaticUtils.DoubleToString(size.Value[1]);
                i++;
            }

            // Runs after the connections have parsed, so a Block that fails there never searches
            // the project for names. Block 1 may raise familyIndex here.
            getFamilyName(ref familyName, propValue(block, "ProductCode"), blockIndex, ref familyIndex);
            try
            {
                // Part class 209 is the air handling unit; rfa category 220 takes the AHU template.
                ahuFamily = new CPluginAhuFamily(209, 220, propValue(block, "ProductKey"), rfaParams.TrimStart(';'), familyName, familyName, block, connectorParamNames);
                // Connectors are added in XML order; the MC_ size names already follow ID order.
                foreach(CRevFamilyConnector connector in connectors)
                    ahuFamily.addRfaConnector(connector);
                ahuFamily.setConnectorParams();

                // The builder gets the template folder and the unit description; its
                // familyDocument is what addType and addFamilyParams edit.
                familyBuilder = CFamilyBuilder.getFamilyBuilder(m_app, m_project, null, m_templateFolder, ahuFamily);
                transaction = new Transaction(m_project, "Create unit family");
                transaction.Start();
                // A type already in the project is reused as it is. Only when none comes back is a
                // family built, typed and loaded. A false from the check aborts this Block.
                if(!familyBuilder.checkSymbolFromProject(ref familySymbol, m_project, ref transaction))
                    return null;
                if(familySymbol == null)
                {
                    if(!familyBuilder.addType())
                        return null;
                    // Parameters go into the family document under its own transaction. An early
                    // return disposes that transaction uncommitted, undoing those edits before
                    // finally rolls back the project transaction.
                    using(Transaction familyTransaction = new Transaction(familyBuilder.familyDocument, "Add unit parameters"))
                    {
                        familyTransaction.Start();
                        if(!ahuFamily.addFamilyParams(familyBuilder.familyDocument))
                            return null;
                        familyTransaction.Commit();
                    }
                    // The family is loaded inside the open project transaction, so a failure after
                    // this point undoes the load as well.
                    familySymbol = familyBuilder.loadToProject(m_project);
                    if(familySymbol == null)
                        return null;
                }
                // RevitBlockID is appended to the Block in the parser's in-memory document, also
                // for a reused type. The Block's OuterXml, now holding that child, becomes
                // magiXML, and getConnectorData reads the id back from it.
                block.AppendChildElement(null, "RevitBlockID", null, blockId);
                if(!StaticUtils.setParameter(familySymbol, block.OuterXml, "magiXML"))
                    return null;
                // The commit makes the loaded type and its magiXML permanent for this Block before
                // the next Block is built.
                transaction.Commit();
                return familySymbol;
            }
            catch(Exception e)
            {
                // The exception goes only to the Revit journal; the caller sees null, and
                // CreateFamilies then empties its list.
                m_app.WriteJournalComment("CAhuFamilyCreator/Create family of block: " + blockId + "\n" + e.ToString(), false);
                return null;
            }
            finally
            {
                // An uncommitted transaction is rolled back here, taking a loaded family with it.
                if(transaction != null)
                    transaction.Dispose();
                if(familyBuilder != null)
                    familyBuilder.Dispose();
                if(ahuFamily != null)
                    ahuFamily.Dispose();
            }
        }

        // The text of the node's prop child of that id, "" when it has none
        private static string propValue(XPathNavigator node, string id)
        {
            // A relative XPath from node, so only direct prop children are searched and the first
            // match is taken.
            XPathNavigator prop = node.SelectSingleNode("prop[@id='" + id + "']");
            return prop == null ? "" : prop.Value;
        }

        /// <summary>
        /// True when the passed element's siblings, itself included, hold more than one Connection
        /// whose system attribute, lowercased, equals systemType. systemType is compared as given,
        /// so it must be lowercase to match. Other elements among the siblings are skipped.
        /// </summary>
        public static bool severalConnectionsOfSameType(XPathNavigator connection, string systemType)
        {
            XPathNavigator connection2 = null;
            int numberOfConnections;
            bool moreThanOne;
            string tempSystemType;

            numberOfConnections = 0;

            connection2 = connection.CreateNavigator();
            // MoveToFirst goes to the first sibling, so the count covers all of the parent's
            // children, whichever Connection was passed.
            connection2.MoveToFirst();

            do
            {
                if(connection2.LocalName == "Connection")
                {
                    tempSystemType = connection2.GetAttribute("system","");
                    if (tempSystemType.ToLower().Equals(systemType))
                        numberOfConnections++;
                }
            } while (connection2.MoveToNext());

            if (numberOfConnections > 1)
                moreThanOne = true;
            else
                moreThanOne = false;
            
            return moreThanOne;
        }

        /// <summary>
        /// Finds the instance's connector at a family-local position given in millimetres, the
        /// scale of the XML Position props. It returns the first connector within 10 mm, or null
        /// when none is that close.
        /// </summary>
        public static Connector getConnector(FamilyInstance familyInstance, XYZ location)
        {
            double unit2Int = 304.8;
            XYZ convertedOrigin, convertedOrigin2, location2;
            Transform inverseTrans = null;
            IEnumerator familyInstanceConnectorSetEnumerator = null;
            Connector tempConnector = null;
            
            convertedOrigin = null;
            convertedOrigin2 = null;
            
            familyInstanceConnectorSetEnumerator = familyInstance.MEPModel.ConnectorManager.Connectors.GetEnumerator();
            
            using(familyInstanceConnectorSetEnumerator as IDisposable)
            {
                while (familyInstanceConnectorSetEnumerator.MoveNext())
	            {
                    tempConnector = (Connector)familyInstanceConnectorSetEnumerator.Current;
		            // The inverse of the instance transform takes the connector's model origin
		            // back into the family's own coordinates, where the XML positions were
		            // defined.
		            inverseTrans = familyInstance.GetTransform().Inverse;
                    convertedOrigin = inverseTrans.OfPoint(tempConnector.Origin);
                    // Revit's internal unit is the foot, and multiplying by 304.8 gives
                    // millimetres. Example: a local origin (1, 0, 0) becomes (304.8, 0, 0), which
                    // is 4.8 from a location (300, 0, 0) and so matches.
                    convertedOrigin2 = new XYZ(convertedOrigin.X * unit2Int, convertedOrigin.Y * unit2Int, convertedOrigin.Z * unit2Int);

                    // The first connector within 10 mm wins, so two connectors closer together
                    // than that cannot be told apart.
                    if(location.DistanceTo(convertedOrigin2) < 10)
                    {
                        return tempConnector;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the data of the XML Connection that matches a placed connector. It parses the
        /// type's magiXML, lets its RevitBlockID pick the Block, and takes the Connection whose
        /// Position lies within 10 mm of the connector's family-local millimetre origin. It returns
        /// false, leaving all ref values untouched, when magiXML is missing or empty, the XML or
        /// RevitBlockID can't be read, or no Connection matches.
        /// </summary>
        public static bool getConnectorData(Connector connector, ref string soundData, ref double airFlow, ref double pressureRise, ref int systemType)
        {
            double unit2Int = 304.8;
            XYZ position = null;
            XYZ position2 = null;
            Transform inverseTrans;
            FamilyInstance familyInstance = null;
            CXmlParser xmlParser = null;
            string blockId = "";
            StringReader xmlReader = null;
            XYZ point = null;
            string soundData2;
            double airFlow2;
            double pressureRise2;
            string strSystemType;
            bool found;
            string query;
            XPathNavigator connection = null;
            XPathNavigator prop = null;
            string system;
            string xmlString;
            
            position = null;
            position2 = null;
            soundData2 = "";
            airFlow2 = 0.0;
            pressureRise2 = 0.0;
            strSystemType = "";
            found = false;
            xmlParser = null;
            xmlReader = null;
            blockId = "";
            point = null;
            query = null;
            connection = null;
            prop = null;
            system = null;

            // The owner is cast to FamilyInstance, so the connector must belong to one.
            familyInstance = (FamilyInstance) connector.Owner;

            inverseTrans = familyInstance.GetTransform().Inverse;
            position = inverseTrans.OfPoint(connector.Origin);
            position2 = new XYZ(position.X * unit2Int, position.Y * unit2Int, position.Z * unit2Int);

            xmlString = "";

            // Without a readable, non-empty magiXML on the instance's type there is nothing to
            // match against, so the method returns false.
            if (!StaticUtils.getParameter(familyInstance.Symbol, ref xmlString, "magiXML"))
                return false;

            if (xmlString == "")
                return false;

            xmlReader = new StringReader(xmlString);

            using (xmlParser = new CXmlParser())
            {
                if (!xmlParser.openXmlForRead(xmlReader))
                {
                    MessageBox.Show(xmlParser.errorDesc(), "XML error:", MessageBoxButtons.OK);
                    return false;
                }

                blockId = "";
                // RevitBlockID was added by createFamilyFromBlock when the type received its
                // magiXML.
                if(!xmlParser.queryStringValue("//RevitBlockID", ref blockId))
                    return false;

                soundData2 = "";
                airFlow2 = 0.0;
                pressureRise2 = 0.0;
                strSystemType ="";
                found = false;

                query = "//Block[@id='" + blockId + "']";
                connection = xmlParser.navigatorToElement(query);
                // connection starts on the Block and steps over its Connection children. After a
                // match the loop breaks, so it stays on that Connection for the system lookup
                // below.
                if(connection.MoveToChild("Connection",""))
                {
                    do
                    {
                        // Reset for each Connection, so values from an unmatched one never carry
                        // over into a later match.
                        soundData2 = "";
                        airFlow2 = 0.0;
                        pressureRise2 = 0.0;
                        // Lowercased so that systemTypeStringToInt and the supply/outdoor test
                        // below work for any casing.
                        strSystemType = connection.GetAttribute("system", "").ToLower();

                        prop = connection.CreateNavigator();

                        if(prop.MoveToChild("prop",""))
                        {
                            do
                            {
                                // found is set as soon as Position matches, but the prop loop
                                // still runs to the end. The matched Connection's AirFlow,
                                // PressureDrop and SoundGeneration are therefore read whatever
                                // order the props come in.
                                if(prop.GetAttribute("id","").Equals("Position"))
                                {
                                    point = new XYZ();
                                    convertStringToXYZ(prop.Value, ref point);

                                    if(point.DistanceTo(position2) < 10)
                                    {
                                        found = true;
                                    }
                                }
                                if(prop.GetAttribute("id","").Equals("SoundGeneration"))
                                {
                                    // If a Connection has several SoundGeneration props, the last
                                    // one wins; the text is kept unparsed.
                                    soundData2 = (string) prop.Value.Clone();
                                }
                                if(prop.GetAttribute("id","").Equals("AirFlow"))
                                {
                                    airFlow2 = StaticUtils.StringToDouble(prop.Value);

                                    // A flow marked l/s is multiplied by 1000, so "2.5" gives
                                    // 2500; flows in other units are taken as written.
                                    if(prop.GetAttribute("units","").Equals("l/s"))
                                    {
                                        airFlow2 = airFlow2 * 1000.0;
                                    }
                                }
                                if(prop.GetAttribute("id","").Equals("PressureDrop"))
                                {
                                    pressureRise2 = StaticUtils.StringToDouble(prop.Value);
                                }
                            }while(prop.MoveToNext("prop",""));
                        }
                        if (found)
                            break;

                    } while (connection.MoveToNext("Connection", ""));
                }

                if(!found)
                {
                    return false;
                }
                else
                {
                    soundData = (string) soundData2.Clone();
                    // A system name that is not one of the four gives 0.
                    systemType = CAhuFamilyCreator.systemTypeStringToInt(strSystemType);

                    /* Use connection specific information first */
                    if (airFlow2 == 0 && pressureRise2 == 0)
                    {
                        /* Make sure that connection specific data not found */
                        airFlow = 0.0;
                        pressureRise = 0.0;

                        // When neither connection value is set, the Block's totals are used:
                        // SupplyAirFlow and SupplyPressureRise for supply or outdoor, the Extract
                        // props for any other system. Both outputs were zeroed above, so a query
                        // that writes nothing leaves 0.
                        system = connection.GetAttribute("system","").ToLower();

                        if (system.Equals("supply") || system.Equals("outdoor"))
                        {
                            xmlParser.queryDoubleValue("//Block[@id='" + blockId + "']/prop[@id='SupplyAirFlow']", ref airFlow);
                            xmlParser.queryDoubleValue("//Block[@id='" + blockId + "']/prop[@id='SupplyPressureRise']", ref pressureRise);
                        }
                        else
                        {
                            xmlParser.queryDoubleValue("//Block[@id='" + blockId + "']/prop[@id='ExtractAirFlow']", ref airFlow);
                            xmlParser.queryDoubleValue("//Block[@id='" + blockId + "']/prop[@id='ExtractPressureRise']", ref pressureRise);
                        }
                    }
                    else
                    {
                        airFlow = airFlow2;
                        pressureRise = pressureRise2;
                    }


                    /* ASSUMPTION: XML file has same data as Revit model has */
                    return true;
                }
            }
        }

        /// <summary>
        /// Takes the first three values; extra values are ignored and missing ones stay 0. Example:
        /// "100,200" gives (100, 200, 0). Returns false, with point unchanged, for null or empty
        /// text.
        /// </summary>
        public static bool convertStringToXYZ(string strPoint, ref XYZ point)
        {
            double x = 0, y = 0, z = 0;
            int i;
            string[] pointElements;
            pointElements = null;
            char [] pointSeparators = { ' ', ',' };

            if (String.IsNullOrEmpty(strPoint))
                return false;
            else
            {
                //Revit 2014 device location is sometimes defined with 2 values only
                z = 0.0;
                // The text is split at each space or comma.
                pointElements = strPoint.Split(pointSeparators);

                for (i = 0; i < pointElements.Length; i++)
                {
                    if (i == 0)
                        x = StaticUtils.StringToDouble(pointElements[i]);
                    else if (i == 1)
                        y = StaticUtils.StringToDouble(pointElements[i]);
                    else if (i == 2)
                        z = StaticUtils.StringToDouble(pointElements[i]);
                }
                point = new XYZ(x, y, z);
            }
            return true;
        }

        /// <summary>
        /// Formats a two-value size as "d1,d2,0", the Dimension form that convertStringToDimensions
        /// reads. In createFamilyFromBlock a d2 of 0 marks a round connection.
        /// </summary>
        public static string convertDimensionsToString(double dimension1, double dimension2)
        {
            string converted;
            converted = StaticUtils.DoubleToString(dimension1) + ",";
            converted = converted + StaticUtils.DoubleToString(dimension2);
            converted = converted + ",0";
            return converted;
        }

        /// <summary>
        /// Builds the name productCode_FF-BB from the family index and the block index, then passes
        /// it through RemoveIllegalRfaCharacters. For block 1, familyIndex is raised until no
        /// project family has that name; later blocks use it unchecked. Example: code "AB" with
        /// "AB_01-01" already loaded gives "AB_02-01", and block 2 is then "AB_02-02".
        /// </summary>
        private void getFamilyName(ref string familyName, string productCode, int blockIndex, ref int familyIndex)
        {
            Family family = null;
            if (blockIndex > 1)
            {
                // Format "00" pads to two digits: 1 gives "01" and 12 gives "12", while 123 stays
                // "123".
                familyName = productCode + "_" + familyIndex.ToString("00");
                familyName = familyName + "-" + blockIndex.ToString("00");
                StaticUtils.RemoveIllegalRfaCharacters(ref familyName);
            }
            else
            {
                do
                {
                    familyName = productCode + "_" + familyIndex.ToString("00");
                    familyName = familyName + "-" + blockIndex.ToString("00");
                    StaticUtils.RemoveIllegalRfaCharacters(ref familyName);

                    // findFamily is given the cleaned name, which is the name the family will
                    // actually get.
                    family = CElementIter.findFamily(m_project, familyName);
                    if(family != null)
                        familyIndex = familyIndex + 1;
                } while(family != null);
            }
        }

        /// <summary>
        /// Writes "x,y,z" with StaticUtils.DoubleToString; gmModelToString uses it for each node.
        /// </summary>
        public static unsafe string convertPointToString(CGmPoint* GmPoint)
        {
            string converted;
            converted = StaticUtils.DoubleToString(GmPoint->x) + ",";
            converted = converted + StaticUtils.DoubleToString(GmPoint->y) + ",";
            converted = converted + StaticUtils.DoubleToString(GmPoint->z);
            
            return converted;
        }

        public static unsafe string convertVectorToString(CGmVector* GmVector)
        {
            string converted;
            converted = StaticUtils.DoubleToString(GmVector->x) + ",";
            converted = converted + StaticUtils.DoubleToString(GmVector->y) + ",";
            converted = converted + StaticUtils.DoubleToString(GmVector->z);
            
            return converted;
        }

        /// <summary>
        /// The system of a unit connection, as systemTypeStringToInt numbers its name.
        /// </summary>
        public enum EnSystemType
        {
            enSUPPLY = 51,
            enEXTRACT = 52,
            enOUTDOOR = 53,
            enEXHAUST = 54
        }

        /// <summary>
        /// The kind of device a type's magiPartTypeId names. A type without the parameter reads 0, so
        /// neither kind is 0: such a device counts as plain equipment.
        /// </summary>
        public enum EnDeviveType
        {
            enTERMINAL = 1,
            enGRID = 2
        }

        /// <summary>
        /// Matches case-insensitively to the EnSystemType values 51 to 54; any other name gives 0.
        /// </summary>
        public static int systemTypeStringToInt(string systemTypeString)
        {
            if(systemTypeString.ToLower().Equals("supply")) 
                return (int)EnSystemType.enSUPPLY;
            else if(systemTypeString.ToLower().Equals("extract")) 
                return (int)EnSystemType.enEXTRACT;
            else if(systemTypeString.ToLower().Equals("outdoor")) 
                return (int)EnSystemType.enOUTDOOR;
            else if(systemTypeString.ToLower().Equals("exhaust")) 
                return (int)EnSystemType.enEXHAUST;
            return 0;
        }

        /// <summary>
        /// Writes one Block per unit, with its props, duct connections and gm_model, then saves to
        /// xmlFilePath. Sound, heat exchanger and per-connection flow, pressure and sound props are
        /// written only for qpdClass "AFA". Returns false if appName is no XML name, a model cannot
        /// be serialized or the save fails; the file is then not written.
        /// </summary>
        public static bool createUnitXmlFile(string xmlFilePath, string appName, List<CAHUData> units)
        {
            CXmlParser xmlParser = null;
            CAHUData ahuData = null;
            System.Xml.XmlWriter writer = null;
            CAHUConnectionData connData = null;
            
            string gmString = null;
            
            xmlParser = null;
            ahuData = null;
            writer = null;
            connData = null;

            // The parser is disposed on every path. An early return leaves the file unsaved.
            using (xmlParser = new CXmlParser())
            {
                if (!xmlParser.createXmlFile(appName))
                    return false;

                foreach (CAHUData ahuData2 in units)
                {
                    ahuData = ahuData2; 
                    // A fresh writer appends under the parser's navigator position. Each Block
                    // gets its own writer, which is closed at the end so the Block is committed
                    // before the next one starts.
                    writer = xmlParser.navigator.AppendChild();
                    writer.WriteStartElement("Block");
                    writer.WriteAttributeString("id",ahuData.blockId);
                    
                    writer.WriteStartElement("prop");
                    writer.WriteAttributeString("id", "QPDClass");
                    writer.WriteString(ahuData.qpdClass);
                    writer.WriteEndElement();

                    writer.WriteStartElement("prop");
                    writer.WriteAttributeString("id", "ProductKey");
                    writer.WriteString(ahuData.productId);
                    writer.WriteEndElement();

                    writer.WriteStartElement("prop");
                    writer.WriteAttributeString("id", "ProductCode");
                    writer.WriteString(ahuData.productCode);
                    writer.WriteEndElement();

                    writer.WriteStartElement("prop");
                    writer.WriteAttributeString("id", "Description");
                    writer.WriteAttributeString("info", "Unit description");
                    writer.WriteString(ahuData.description);
                    writer.WriteEndElement();

                    // The class is compared exactly, so only a qpdClass of "AFA", in that case,
                    // writes the extra props.
                    if (ahuData.qpdClass == "AFA")
                    {
                        writer.WriteStartElement("prop");
                        writer.WriteAttributeString("id", "SoundSurrounding");
                        writer.WriteAttributeString("info", "Sound surrounding");
                        writer.WriteAttributeString("units", "dB");
                        writer.WriteString(ahuData.soundSurrounding);
                        writer.WriteEndElement();

                        writer.WriteStartElement("prop");
                        writer.WriteAttributeString("id", "HexType");
                        writer.WriteAttributeString("info", "Heat exchanger type");
                        writer.WriteString(ahuData.hexType);
                        writer.WriteEndElement();
                    }

                    // type is always "duct" and system is also written as info.
                    // nextFreeConnectionID therefore accepts each connection with a known system,
                    // and the system name becomes the connector's parameter name when the family
                    // is built.
                    foreach (CAHUConnectionData connData2 in ahuData.ductConnections)
                    {
                        connData = connData2;
                        writer.WriteStartElement("Connection");
                        writer.WriteAttributeString("id", connData.connectionId);
                        writer.WriteAttributeString("type","duct");
                        writer.WriteAttributeString("system",connData.systemType);
                        writer.WriteAttributeString("info",connData.systemType);

                        writer.WriteStartElement("prop");
                        writer.WriteAttributeString("id", "Dimension");
                        writer.WriteAttributeString("info", "Connection size");
                        writer.WriteAttributeString("units", "mm");
                        // Dimension holds "width,height,depth" in mm; a zero height makes
                        // createFamilyFromBlock treat the connection as round.
                        writer.WriteString(connData.dimension_mm);
                        writer.WriteEndElement();

                        writer.WriteStartElement("prop");
                        writer.WriteAttributeString("id", "Position");
                        writer.WriteString(connData.position_mm);
                        writer.WriteEndElement();

                        writer.WriteStartElement("prop");
                        writer.WriteAttributeString("id", "Direction");
                        writer.WriteString(connData.direction);
                        writer.WriteEndElement();

                        writer.WriteStartElement("prop");
                        writer.WriteAttributeString("id", "Normal");
                        writer.WriteString(connData.normal);
                        writer.WriteEndElement();

                        if (ahuData.qpdClass == "AFA")
                        {
                            writer.WriteStartElement("prop");
                            writer.WriteAttributeString("id", "AirFlow");
                            writer.WriteAttributeString("info", "Air flow");
                            writer.WriteAttributeString("units", "l/s");
                            writer.WriteString(connData.flow_ls);
                            writer.WriteEndElement();

                            writer.WriteStartElement("prop");
                            writer.WriteAttributeString("id", "PressureDrop");
                            writer.WriteAttributeString("info", "Pressure drop");
                            writer.WriteAttributeString("units", "Pa");
                            writer.WriteString(connData.pressureDrop_pa);
                            writer.WriteEndElement();

                            writer.WriteStartElement("prop");
                            writer.WriteAttributeString("id", "SoundGeneration");
                            writer.WriteAttributeString("info", "Sound generation");
                            writer.WriteAttributeString("units", "dB");
                            writer.WriteString(connData.soundGeneration);
                            writer.WriteEndElement();

                            writer.WriteStartElement("prop");
                            writer.WriteAttributeString("id", "SoundAttenuation");
                            writer.WriteAttributeString("info", "Sound attenuation");
                            writer.WriteAttributeString("units", "dB");
                            writer.WriteString(connData.soundAttenuation);
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }

                    gmString = "";
                    // A model that lacks its arrays aborts the whole file, not just this Block.
                    if(!gmModelToString(ahuData.gmModel, ref gmString))
                        return false;

                    writer.WriteStartElement("gm_model");
                    // nNodes lets a reader split the gm_model text: the first nNodes items are
                    // nodes, and the rest are triangle index triples.
                    writer.WriteAttributeString("nNodes", Convert.ToString(ahuData.gmModel.nNodes));
                    writer.WriteString(gmString);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    // Closing after Flush ends this writer, so the finished Block is in the
                    // document.
                    writer.Flush();
                    writer.Close();
                }
                
                // Nothing is saved until every Block has been written, and any earlier false
                // leaves the file unwritten.
                if(!xmlParser.saveXmlFile(xmlFilePath))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The text of a gm_model element: the nNodes nodes as "x,y,z", then the triangles as three
        /// node indices "i,j,k", all separated by spaces. False when the model lacks the arrays its
        /// counts promise.
        /// </summary>
        private static unsafe bool gmModelToString(CGmModel gmModel, ref string gmString)
        {
            StringBuilder text;
            int i;

            // Counts above zero need non-null arrays; with zero counts the arrays are never
            // touched.
            if ((gmModel.nNodes > 0 && gmModel.nodes == null) || (gmModel.nTriangles > 0 && gmModel.triangles == null))
                return false;

            text = new StringBuilder();
            for (i = 0; i < gmModel.nNodes; i++)
                text.Append(convertPointToString(gmModel.nodes + i)).Append(' ');
            for (i = 0; i < gmModel.nTriangles; i++)
                text.Append(gmModel.triangles[3 * i]).Append(',').Append(gmModel.triangles[3 * i + 1]).Append(',').Append(gmModel.triangles[3 * i + 2]).Append(' ');
            gmString = text.ToString().TrimEnd();
            return true;
        }

        /// <summary>
        /// Rewrites "width,height,…" in place as "widthxheight", or as just "width" when the second
        /// value is "0"; values after the second are dropped. Example: "500,300,0" becomes
        /// "500x300" and "400,0,0" becomes "400". Returns false, leaving the text unchanged, for
        /// null or empty input.
        /// </summary>
        public static bool fixDimensionString(Autodesk.Revit.ApplicationServices.Application app, ref string dimensions)
        {
            int i;
            string[] dimensionElements;
            char[] dimensionSeparators = { ' ', ',' };
            dimensionElements = null;

            if(String.IsNullOrEmpty(dimensions))
            {
                return false;
            }
            else
            {
                dimensionElements = dimensions.Split(dimensionSeparators);
                for(i = 0; i < dimensionElements.Length; i++)
                {
                    if(i == 0)
                    {
                        dimensions = dimensionElements[i];
                    }
                    else if(i == 1 && dimensionElements[i] != "0")
                    {
                        dimensions = dimensions + "x" + dimensionElements[i];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gives the lowest unused duct ID in the system's range, such as 221 to 229 for supply, and
        /// records it in usedConnectionIDs. An unknown system or a non-duct type, or a full range,
        /// returns 0.
        /// </summary>
        private short nextFreeConnectionID(ref List<short> usedConnectionIDs, string connectionType, string connectionSystem)
        {
            short connectionID;
            short firstID;
            short lastID;

            // Only duct connections get an ID; type and system are compared case-insensitively.
            if(connectionType.ToLower().Equals("duct"))
            {
                firstID = 0;
                lastID = 0;
                if(connectionSystem.ToLower().Equals("supply"))
                {
                    firstID = 221;
                    lastID = 229;
                }
                else if(connectionSystem.ToLower().Equals("outdoor"))
                {
                    firstID = 231;
                    lastID = 239;
                }
                else if(connectionSystem.ToLower().Equals("extract"))
                {
                    firstID = 241;
                    lastID = 249;
                }
                else if(connectionSystem.ToLower().Equals("exhaust"))
                {
                    firstID = 251;
                    lastID = 259;
                }

                // With an unknown system the range is 0 to 0, so the result is 0 whatever the list
                // holds, and the caller rejects it.
                for(connectionID = firstID; connectionID <= lastID; connectionID++)
                {
                    if(!usedConnectionIDs.Contains(connectionID))
                    {
                        // Recorded at once, so the next call for the same system gets the next ID;
                        // a tenth call on a nine-ID range gets 0.
                        usedConnectionIDs.Add(connectionID);
                        return connectionID;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// All three outputs are zeroed first, so "400" gives 400, 0, 0, and the zero height then
        /// marks a round connector. Values past the third are ignored.
        /// </summary>
        private unsafe bool convertStringToDimensions(string strDimensions, double * dimension1, double * dimension2, double * dimension3)
        {
            int i;
            string[] dimensionElements;
            char[] dimensionSeparators = { ' ', ',' };
            dimensionElements = null;

            if(strDimensions == null || strDimensions.Length == 0)
            {
                return false;
            }
            else
            {
                *dimension1 = 0;
                *dimension2 = 0;
                *dimension3 = 0;
                dimensionElements = strDimensions.Split(dimensionSeparators);
                for(i = 0; i < dimensionElements.Length; i++)
                {
                    if(i == 0)
                        *dimension1 = StaticUtils.StringToDouble(dimensionElements[i]);
                    else if(i == 1)
                        *dimension2 = StaticUtils.StringToDouble(dimensionElements[i]);
                    else if(i == 2)
                        *dimension3 = StaticUtils.StringToDouble(dimensionElements[i]);
                }
                return true;
            }
        }

        /// <summary>
        /// Sets only the components the text has; the others keep what the struct held, which the
        /// caller has zeroed. Returns false for null or empty text.
        /// </summary>
        private unsafe bool convertStringToPoint(string strPoint, CGmPoint * GmPoint)
        {
            int i;
            string[] pointElements;
            char[] pointSeparators = { ' ', ',' };
            pointElements = null;

            if(String.IsNullOrEmpty(strPoint))
            {
                return false;
            }
            else
            {
                pointElements = strPoint.Split(pointSeparators);
                for(i = 0; i < pointElements.Length; i++)
                {
                    if(i == 0)
                        (*GmPoint).x = StaticUtils.StringToDouble(pointElements[i]);
                    else if(i == 1)
                        (*GmPoint).y = StaticUtils.StringToDouble(pointElements[i]);
                    else if(i == 2)
                        (*GmPoint).z = StaticUtils.StringToDouble(pointElements[i]);
                }
                return true;
            }
        }

        /// <summary>
        /// Works like convertStringToPoint, for a direction; the caller normalizes the result.
        /// </summary>
        private unsafe bool convertStringToVector(string strVector, CGmVector * GmVector)
        {
            int i;
            string[] vectorElements;
            char[] vectorSeparators = { ' ', ',' };
            vectorElements = null;

            if(String.IsNullOrEmpty(strVector))
            {
                return false;
            }
            else
            {
                vectorElements = strVector.Split(vectorSeparators);
                for(i = 0; i < vectorElements.Length; i++)
                {
                    if(i == 0)
                        (*GmVector).x = StaticUtils.StringToDouble(vectorElements[i]);
                    else if(i == 1)
                        (*GmVector).y = StaticUtils.StringToDouble(vectorElements[i]);
                    else if(i == 2)
                        (*GmVector).z = StaticUtils.StringToDouble(vectorElements[i]);
                }
                return true;
            }
        }

        /// <summary>
        /// Only the parser is released, and a call with disposing false releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void _Dispose()
        {
            // The as-cast yields null when CXmlParser isn't IDisposable, and using on null does
            // nothing; otherwise the parser is disposed at once.
            if(m_xmlParser != null)
                using (m_xmlParser as IDisposable) { }            
        }
    }
}
