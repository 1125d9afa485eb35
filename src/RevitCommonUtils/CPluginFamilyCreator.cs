/*
 * Reads an XML product description from a stream and builds from it a Revit family type loaded
 * into the given project. createFamily drives the steps: it parses the XML, opens the product
 * database files the XML names, builds a product family from the class name and product ID,
 * applies any model parameters, then passes everything to CFamilyCreator. The native CQbase lives
 * on createFamily's stack and goes by pointer to each helper. Once opened, it is closed in a
 * finally block. The instance owns the XML parser and releases it in Dispose.
 */
namespace Welvidor.RevitCommonUtils
{
    using System;
    using System.Runtime.InteropServices;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using System.Linq;


    public class CPluginFamilyCreator: IDisposable
    {
        private Application m_app;
        private Autodesk.Revit.DB.Document m_project;
        private System.IO.Stream m_xmlStream;
        private RevitCommonUtils.CXmlParser m_xmlParser;

        #region Properties

       
        #region CurrentApplication
        /// <summary>
        /// CurrentApplication 
        /// </summary>
        public static string currentApplication { get; set; }
        #endregion
        #endregion
        #region constructor
        public CPluginFamilyCreator(Application application, Autodesk.Revit.DB.Document project, System.IO.Stream xmlStream)
        {
            this.m_app = application;
            this.m_project = project;
            this.m_xmlStream = xmlStream;
            this.m_xmlParser = new CXmlParser();
            // Clears the static currentApplication, which every instance shares, so each new
            // creator starts it empty.
            CPluginFamilyCreator.currentApplication = "";



        }
            #endregion
        #region Public Methods

        /// <summary>
        /// Builds the family type of the product the XML stream describes and loads it into the
        /// project: reads the description, opens the product database it names, makes the product
        /// family and gives it the description's model parameters, then hands it on to the family
        /// workflow of CFamilyCreator. Returns the project's type, or null on failure.
        /// </summary>
        public unsafe FamilySymbol createFamily()
        {
            FamilySymbol symbol = null;
            CProductFamily productFamily = null;
            string templateFolder = "";
            // qb is a stack value whose address goes to the helpers and to CFamilyCreator, so it
            // must outlive familyCreator; the using block below ends before the finally closes it.
            CQbase qb = new CQbase();

            // The stream is read through a StreamReader; a parse failure is shown to the user with
            // the parser's error text and yields null.
            if (!m_xmlParser.openXmlForRead(new System.IO.StreamReader(m_xmlStream)))
            {
                System.Windows.Forms.MessageBox.Show(m_xmlParser.errorDesc(), "XML error:", System.Windows.Forms.MessageBoxButtons.OK);
                return null;
            }
            // openQb also fills templateFolder from the XML; on failure nothing is open yet, so
            // returning before the try skips closeQb.
            if (!openQb(ref templateFolder, &qb))
            {
                m_app.WriteJournalComment("CPluginFamilyCreator/Open QPD and DDQ failed", false);
                return null;
            }
            try
            {
                productFamily = createProductFamily(&qb);
                // The override runs only for a non-null family; if it fails, the family is still
                // disposed in the finally.
                if (productFamily == null || !overrideQModelParams(&qb, productFamily))
                {
                    m_app.WriteJournalComment("CPluginFamilyCreator/Create product family failed", false);
                    return null;
                }
                using (CFamilyCreator familyCreator = new CFamilyCreator(m_app, m_project, templateFolder, &qb))
                {
                    symbol = familyCreator.createFamily(productFamily, m_xmlParser);
                }
            }
            finally
            {
                if (productFamily != null)
                {
                    productFamily.Dispose();
                }
                // Runs after the product family is disposed, so the database is closed last.
                QpdUtils.closeQb(&qb);
            }
            return symbol;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true when //QModelParams is absent or empty, so model parameters are optional;
        /// only a non-empty value reaches the product family, whose result decides success.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private unsafe bool overrideQModelParams(CQbase* qb, CProductFamily productFamily)
        {
            string val = null;
            val = "";
            if (!this.m_xmlParser.queryStringValue("//QModelParams", ref val))
            {
                return true;
            }
            if (string.IsNullOrEmpty(val))
            {
                return true;
            }
            return productFamily.overrideQModelParams(qb, val);
        }

        /// <summary>
        /// Open QPD and DDQ
        /// </summary>
        /// <returns>false on error</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private unsafe bool openQb(ref string templateFolder,CQbase* qb)
        {
            string qpdName = null;
            string ddqName = null;


             qpdName = "";
                    ddqName = "";

            // Any missing value among QPD, DDQ and template folder stops the open before the
            // database is touched.
            if (!m_xmlParser.queryStringValue("//QPD/Filename", ref qpdName))
            {
                return false;
            }
            if (!m_xmlParser.queryStringValue("//DDQ/Filename", ref ddqName))
            {
                return false;
            }
            if (!m_xmlParser.queryStringValue("//TemplateFolder", ref templateFolder))
                {
                    return false;
                }
            // QpdUtils.openQb takes the DDQ name before the QPD name, the reverse of the query
            // order above.
            if (!QpdUtils.openQb(qb, ddqName, qpdName, true))
            {
                return false;
            }
            return true;
        }

        

        /// <summary>
        /// Returns null unless both //QPDClass/Name and //ProductID are present; the class name is
        /// mapped to its numeric id.
        /// </summary>
        private unsafe CProductFamily createProductFamily(CQbase* qb)
        {
            string productID = null;
            int partClassId;
            string partClassName;
            string rfaName = null;
            productID = null;
            partClassName = null;
            partClassId = 0;

                    productID = "";
                    rfaName = "";

                    productID = "";
                    partClassName = "";
                    // construct Qmodel product - all product related info is kept there
            if (this.m_xmlParser.queryStringValue("//QPDClass/Name", ref partClassName))
            {
                partClassId = QpdUtils.partClassNameToId(partClassName);
            }
            else
            {
                return null;
            }
            if (!this.m_xmlParser.queryStringValue("//ProductID", ref productID))
            {
                return null;
            }
            if (this.m_xmlParser.queryStringValue("//RfaName", ref rfaName))
            {
                // RfaName is optional and is cleaned of illegal characters only when the query
                // finds it.
                StaticUtils.RemoveIllegalRfaCharacters(ref rfaName);
            }
            string pName;
            pName = productID;
            // pName is a separate string, so only this display name loses illegal characters;
            // productID goes on unchanged.
            StaticUtils.RemoveIllegalRevitCharacters(ref pName);
            return CProductFamily.createProductFamily(qb, partClassId, productID, rfaName, pName);
        }

        #endregion


        #region Implementation of IDisposable

        /// <summary>
        /// Only the disposing path releases the parser; with false nothing happens.
        /// </summary>
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.disposeXmlParser();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///  dispose called from dispose
        /// </summary>
        private void disposeXmlParser()
        {
            if (this.m_xmlParser != null)
            {
                IDisposable parser = this.m_xmlParser;
                if (parser != null)
                {
                    parser.Dispose();
                }
            }
        }
        #endregion

    }
}
