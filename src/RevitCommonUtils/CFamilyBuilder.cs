/*
 * Builds a Revit family document for one product type and loads it into a project.
 * getFamilyBuilder picks a static or parametric builder for the product. checkSymbolFromProject
 * runs against the project and decides whether the type already exists, whether an existing family
 * is reused, or whether the first type starts from a template; it clears m_isFirstType and may
 * rename symbolName. addTypeToFamilyDocument and add2DSymbol then fill m_familyDocument, most of
 * it in one transaction per step. loadToProject saves that document to a temporary file, loads it
 * into the project, closes it and returns the symbol named symbolName. Many steps report failure
 * with a journal comment and a false or null result instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;

namespace Welvidor.RevitCommonUtils
{
	public unsafe abstract partial class CFamilyBuilder : IDisposable
	{
		/// <summary>
		/// The Revit application: used to open templates, create new family documents and write
		/// journal comments.
		/// </summary>
		protected Application m_app;
		/// <summary>
		/// Folder of template, holder and symbol files; most paths are joined to it with a
		/// backslash, while familyTemplate is appended to it as it stands.
		/// </summary>
		protected string m_templateFolder;
		/// <summary>
		/// The family being built. It is null until a template is opened or an existing project
		/// family is edited. loadFamily closes it and sets it back to null, and Dispose closes it
		/// if it is still open.
		/// </summary>
		protected Document m_familyDocument;
		protected Document m_projectDocument;
		protected FamilySymbol m_currentType;
		protected CProductFamily m_productFamily;
		/// <summary>
		/// True until checkSymbolFromProject finds the family in the project. It decides whether a
		/// template is opened, holder families are loaded and the 2D, arrow and operating range
		/// symbols are added.
		/// </summary>
		protected bool m_isFirstType;
		protected CQbase* m_qb;
		/// <summary>
		/// Set by checkSymbolFromProject only for non-static products whose family already exists
		/// in the project.
		/// </summary>
		protected Family m_familyInProject;

		abstract public bool addType();
		/// <summary>
		/// Runs inside the "Add type" transaction after the connectors are done; a false result
		/// makes addTypeToFamilyDocument return false without committing.
		/// </summary>
		abstract protected bool runPostHandlings();

		/// <summary>
		/// Only stores the inputs; no document is opened here. m_isFirstType starts true, so a
		/// template is used unless checkSymbolFromProject finds the family.
		/// </summary>
		public CFamilyBuilder( Application application, Document projectDocument, CQbase* qb, string templateFolder, CProductFamily productFamily )
		{
			m_app = application;
			m_qb = qb;
			m_templateFolder = templateFolder;
			m_familyDocument = null;
			m_projectDocument = projectDocument;
			m_productFamily = productFamily;
			m_isFirstType = true;
			m_currentType = null;
		}

		//IDisposable interface
		public void Dispose()
		{
            // Closes the family document (see Dispose(bool)); the finalizer call is suppressed
            // because the cleanup has already run.
            Dispose( true );
            GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Closes without saving and leaves the field set; callers that go on using the builder
        /// must clear it themselves.
        /// </summary>
        private void closeFamilyDocument()
		{
			if( m_familyDocument != null )
			{
				m_familyDocument.Close( false );
			}
		}
		
		/// <summary>
		/// Picks the builder kind for a product. If the project already has a family of the
		/// product's category and name, and any of its types carries the magiFamilyGeom parameter,
		/// the product's geometry type is set to Static before isStatic is read.
		/// </summary>
		public static CFamilyBuilder getFamilyBuilder( Application application, Document projectDocument, CQbase* qb, string templateFolder, CProductFamily productFamily )
		{
			CFamilyBuilder familyBuilder = null;
			Family familyInProject = null;
			familyInProject = CElementIter.findFamily( projectDocument, productFamily.builtInCategory, productFamily.familyName );
			if( familyInProject != null )
			{
#region findParameterDefinition_magiFamilyGeom
				// One type with the parameter is enough; the loop stops at the first.
				foreach( FamilySymbol symbol in familyInProject.Symbols )
				{
					if( StaticUtils.parameterExists( symbol, "magiFamilyGeom" ) )
					{
						productFamily.familyGeometryType = (int)CFamilyGeometryType.Static; //assert that geometry type is magi
						break;
					}
				}
#endregion
			}
			// Static products get CFamilyBuilderStatic and all others get
			// CFamilyBuilderParametric; the result is never null.
			if( productFamily.isStatic )
			{
				familyBuilder = new CFamilyBuilderStatic( application, projectDocument, qb, templateFolder, productFamily );
			}
			else
			{
				familyBuilder = new CFamilyBuilderParametric( application, projectDocument, qb, templateFolder, productFamily );
			}
			return familyBuilder;
		}

		public Document familyDocument
		{ get{ return m_familyDocument;} }
		public bool isFirstType
		{ get{ return m_isFirstType;} }

		/// <summary>
		/// Returns true with symbol set when the project already has this type. It returns true
		/// with m_isFirstType cleared when the family exists but the type does not, after opening
		/// the family for editing (static) or keeping it (parametric). It returns true with nothing
		/// changed when there is no family. It returns false for a family with a clashing name, for
		/// a family too old to extend, or when editing fails. projDocTr must be started by the
		/// caller; it may be committed and restarted.
		/// </summary>
		public bool checkSymbolFromProject( ref FamilySymbol symbol, Document project, ref Transaction projDocTr )
		{
			Family familyInProject = null;
			List<Family> eFamilies = null;
			CRadiatorFamily radiatorProduct;
			CRevFamilyConnector revConnector = null;

			radiatorProduct = null;
			revConnector = null;
			familyInProject = null;
			Exception ex = null;

			// The search is by name only, in any category; the category check follows.
			eFamilies = CElementIter.findFamilies( project, m_productFamily.familyName );
			familyInProject = null;

			if( eFamilies.Count != 0 )
			{
				// Reads as (one family in another category) or (more than one family). Two
				// families with this name are always rejected, whatever their categories.
				if( eFamilies.Count == 1 && eFamilies[0].FamilyCategory.Id.IntegerValue != (int)m_productFamily.builtInCategory || eFamilies.Count > 1 )
				{
					MessageBox.Show( "Incompatible family with the same family name already exists in project", "MagiCAD", MessageBoxButtons.OK );
					return false;
				}
				familyInProject = eFamilies[0];
			}
			if( familyInProject != null )
			{
				// A family with no types is removed under the caller's transaction. The method
				// then goes on as for a first type and reaches the final return true.
				if( familyInProject.Symbols.IsEmpty ) //Happens if the symbol in project family originates from MagiCAD1.52 (includes only slope family)
				{
					project.Delete( familyInProject.Id ); //delete bad family        
					familyInProject = null;
				}
				else
				{
					// Radiator part classes match a type by product code, plus the first
					// connector's pipe size when rfaConnectors is given. When rfaConnectors is an
					// empty list no lookup is made and symbol keeps the value the caller passed
					// in.
					if( m_productFamily.partClassId == 301 || m_productFamily.partClassId == 302 )
					{
						if( m_productFamily.rfaConnectors == null )
						{
							radiatorProduct = (CRadiatorFamily)m_productFamily;
							symbol = CElementIter.productFamilySymbol( project, familyInProject, radiatorProduct.productCode );
						}
						else 
						{
							if( m_productFamily.rfaConnectors.Count != 0 )
							{
								revConnector = m_productFamily.rfaConnectors[ 0 ];
								radiatorProduct = (CRadiatorFamily)m_productFamily;
								symbol = CElementIter.productFamilySymbol( project, familyInProject, radiatorProduct.productCode, revConnector.pipeSize );
							}
						}
					}
					else
					{
						// Every other product matches a type by its productId.
						symbol = CElementIter.productFamilySymbol( project, familyInProject, m_productFamily.productId );
					}
					if( symbol != null )
					{
						return true;
					}
					else
					{
						// No matching type was found, so the family's existing types are checked
						// before a new one is added to it.
						foreach( FamilySymbol Esymbol in familyInProject.Symbols )
						{
							if( StaticUtils.parameterExists( Esymbol, "nSize" ) ) //2D update from MagiCAD 1.53:
							{
								MessageBox.Show( "This family has been created with an older version of MagiCAD and new types cannot be added to it. " +
										"Please add the product to dataset with a different rfa name.", "MagiCAD Notice:", MessageBoxButtons.OK );
								return false;
							}
							// Radiator families skip the name clash check; the first type looked
							// at ends the loop.
							if( m_productFamily.partClassId == 301 || m_productFamily.partClassId == 302 )
							{
								break;
							}
							//***update2D:
							//check that there isn't similarly named symbols in. Change the name of the new symbol if necessary.
							else if( Esymbol.Name.Trim() == m_productFamily.symbolName.Trim() )
							{
								// On a name clash the new type gets "-1" appended; as long as a
								// type of that name exists in the project, increaseNumberEndOfStr
								// gives the next candidate. The loop tries at most as many names
								// as the family has types, and the last candidate is kept even if
								// it is still taken.
								string symbolName = m_productFamily.symbolName + "-1";
								for( int i = 0; i < familyInProject.Symbols.Size; i++ )
								{
									if( CElementIter.findFamilySymbol( project, m_productFamily.builtInCategory, m_productFamily.familyName, symbolName ) != null )
									{
										symbolName = StaticUtils.increaseNumberEndOfStr( symbolName );
									}
									else
									{
										break;
									}
								}
								m_productFamily.symbolName = symbolName;
							}
						}
					}
				}
			}
			if( familyInProject != null )
			{
				try
				{
					// From here the family is extended rather than built from a template, and
					// first-type-only steps are skipped.
					m_isFirstType = false;
					if( m_productFamily.isStatic )
					{
						// Project changes made so far under the caller's transaction are committed
						// here, and a new transaction is started on the same object, so the caller
						// still has it open when the method returns.
						projDocTr.Commit(); //to prevent regeneration cost caused by EditFamily()
						m_familyDocument = project.EditFamily( familyInProject );
						projDocTr.Start();
					}
					else
					{
						m_familyInProject = familyInProject;
					}
					//check is the existing family an old one and has dedicated connector position params
					if( m_productFamily.isStatic )
					{
						// Either parameter marks a family whose connectors are placed by holder
						// parameters; addConnectors then gives later types their places through
						// setConnectorHolder.
						if( m_familyDocument.FamilyManager.get_Parameter( "concLocR" ) != null || m_familyDocument.FamilyManager.get_Parameter( "concLocR1" ) != null )
						{
							m_productFamily.options.connectorsHasPositionParams = true;
						}
						else
						{
							m_productFamily.options.connectorsHasPositionParams = false;
						}
					}
					return true;
				}
				catch( Exception e )
				{
					// m_isFirstType is already false at this point even though editing failed.
					ex = e; 
					m_app.WriteJournalComment( "CFamilyBuilder/Edit existing family: " + familyInProject.Name + "\n" + ex.ToString(), false );
					return false;
				}
			}
			// The family is not in the project: symbol is unchanged and the type is built as the
			// first one.
			return true;
		}

		public bool add2DSymbol()  	//!2D family symbol is created into the family based on the contents of input3D.rfa and its nested family file
									//!Instance of the nested 2D family geometry is placed to 0,0,0 in input3D.rfa file.
		{
			FamilySymbol nestedSymbol;
			Transaction tr = null;

			Family nestedEFamily = null;
			Parameter prm_2DL = null, prm_2DL1 = null, prm_2DL2 = null, prm_2DH1 = null, prm_2DH2 = null;
			Parameter prm_2DW = null, prm_2DL_MIN = null, prm_2DL_USE_MIN = null, prm_dY = null, prm_dX = null;
			Parameter prm_ang = null, prm_H2D = null;
			FamilyParameter prm_family_2DL = null, prm_family_2DL1 = null, prm_family_2DL2 = null, prm_family_2DH1 = null, prm_family_2DH2 = null;
			FamilyParameter prm_family_2DW = null, prm_family_2DL_MIN = null, prm_family_2DL_USE_MIN = null, prm_family_dY = null, prm_family_dX = null;
			FamilyParameter prm_family_ang = null, prm_family_2DH = null;
			XYZ xyz;
			nestedSymbol = null;
			prm_2DL = null;
			prm_2DL1 = null;
			prm_2DL2 = null;
			prm_2DH1 = null;
			prm_2DH2 = null;
			prm_2DW = null;
			prm_2DL_MIN = null;
			prm_2DL_USE_MIN = null;
			prm_dY = null;
			prm_dX = null;
			prm_ang = null;
			prm_H2D = null;
			prm_family_2DL = null;
			prm_family_2DL1 = null;
			prm_family_2DL2 = null;
			prm_family_2DH1 = null;
			prm_family_2DH2 = null;
			prm_family_2DW = null;
			prm_family_2DL_MIN = null;
			prm_family_2DL_USE_MIN = null;
			prm_family_dY = null;
			prm_family_dX = null;
			prm_family_ang = null;
			prm_family_2DH = null;
			xyz = null;
			System.Exception ex1, ex2;
			ex1 = null;
			ex2 = null;
			FamilyInstance famInstance; // Unplaceable family instance for 2D symbol
			View planView;
			AutomaticFamilyLoadOptions op = null;

			Line axis;
			Element hostElem;
			AnnotationSymbolType annoSymbolType;
			List<Element> viewList;
			Exception ex;
			annoSymbolType = null;
			viewList = null;
			planView = null;
			famInstance = null;
			hostElem = null;
			axis = null;
			ex = null;

			// Arrows are checked for every type; a failure stops the method before anything else
			// is done.
			if( ! addAirFlowArrows() )
			{
				return false;
			}
			// Later types reuse the symbols that were nested when the first type was built.
			if( ! m_isFirstType )
			{
				return true;
			}
			#region add operating range symbol
			// The operating range family is taken from a sibling folder, whose path is made by
			// replacing "FamilyTemplates" with "Design" in the template folder path.
			if(m_productFamily.partClassId >= 501 &&
				m_productFamily.partClassId <= 654 &&
				m_productFamily.oprType > 0 && m_productFamily.oprType < 4 && this.isFirstType)
			{
				// On failure placeOprTo3DRFA has closed the family document.
				if( CFamilyCreator.placeOprTo3DRFA(m_familyDocument, m_templateFolder.Replace("FamilyTemplates", "Design") + @"\operating_range_all_gen.rfa", m_productFamily.oprType, m_productFamily.oprRadius_mm, m_productFamily.oprAngle_deg, m_productFamily.hostType) == null )
				{
					// Cleared so that Dispose does not close the already closed document again.
					m_familyDocument = null;
					return false;
				}
			}
			#endregion
			// Always true here, because later types have already returned.
			if( this.isFirstType )
			{
				//if magi2D symbol parameters are given and twoDFileName is empty or is at the bottom prototype level && is not context based family
				if( m_productFamily.mcs2Dsymbol != null )
				{
					// With no 2D file and that orientation code excluded, the 2D symbol is drawn
					// into the family from the product's symbol data instead of being loaded.
					if( ( m_productFamily.twoDFilename == "" || m_productFamily.twoDFilename == null ) &&
						( Module1.getProductOrientation( m_productFamily.mcs2Dsymbol ) != 1050) )
					{
						CFamilyCreator.placeSymbolTo3DRFA( m_familyDocument, m_productFamily.partClassId, m_productFamily.mcs2Dsymbol, m_templateFolder, 0, 0 );
					}
				}
                // Any return false below leaves the transaction uncommitted; disposing it in the
                // using block rolls back the loads and associations. Without a 2D file the
                // transaction is committed with no changes.
                using( tr = new Transaction( m_familyDocument, "2D symbol adding" ) )
                {
                    tr.Start();
                    if(m_productFamily.twoDFilename != "" && m_productFamily.twoDFilename != null )
                    {
                        try
                        {
                            op = new AutomaticFamilyLoadOptions(); //loads the 2D family to family document of input3D.rfa family data templates
                            m_familyDocument.LoadFamily( m_productFamily.twoDFilename, op, out nestedEFamily );
                        }
                        catch( Exception e )
                        {
                            ex = e;
                            m_app.WriteJournalComment( "CFamilyCreator/Load 2D family: " + m_productFamily.twoDFilename + "\n" + ex.ToString(), false );
                            MessageBox.Show( "Error: loading 2D file.", "MagiCAD Notice:", MessageBoxButtons.OK );
                            return false;
                        }
                        finally
                        {
                            if( op != null )
                            {
                                op.Dispose();
                            }
                        }
                        // Accepts exactly one type; the loop then leaves nestedSymbol set to that
                        // type.
                        if( nestedEFamily.Symbols.Size != 0 && nestedEFamily.Symbols.Size <= 1 )
                        {
                            foreach( FamilySymbol sym in nestedEFamily.Symbols )
                            {
                                nestedSymbol = sym;
                            }
                            // Each nested parameter is paired with the host family parameter of
                            // the same name. Either side may be missing, and only pairs where both
                            // exist are used.
                            prm_2DL = nestedSymbol.get_Parameter( "L2D" );
                            prm_2DL1 = nestedSymbol.get_Parameter( "L1_2D" );
                            prm_2DL2 = nestedSymbol.get_Parameter( "L2_2D" );
                            prm_2DH1 = nestedSymbol.get_Parameter( "H1_2D" );
                            prm_2DH2 = nestedSymbol.get_Parameter( "H2_2D" );
                            prm_2DW = nestedSymbol.get_Parameter( "W2D" );
                            prm_2DL_MIN = nestedSymbol.get_Parameter( "L2D_Min" );
                            prm_2DL_USE_MIN = nestedSymbol.get_Parameter( "Use Minimum Symbol Size" );
                            prm_dY = nestedSymbol.get_Parameter( "dY2D" );
                            prm_dX = nestedSymbol.get_Parameter( "dX2D" );
                            prm_ang = nestedSymbol.get_Parameter( "ang2D" );
                            prm_H2D = nestedSymbol.get_Parameter( "H2D" );
                            //get input symbol family parameters
                            prm_family_2DL = m_familyDocument.FamilyManager.get_Parameter( "L2D" );
                            prm_family_2DL1 = m_familyDocument.FamilyManager.get_Parameter( "L1_2D" );
                            prm_family_2DL2 = m_familyDocument.FamilyManager.get_Parameter( "L2_2D" );
                            prm_family_2DH1 = m_familyDocument.FamilyManager.get_Parameter( "H1_2D" );
                            prm_family_2DH2 = m_familyDocument.FamilyManager.get_Parameter( "H2_2D" );
                            prm_family_2DW = m_familyDocument.FamilyManager.get_Parameter( "W2D" );
                            prm_family_2DL_MIN = m_familyDocument.FamilyManager.get_Parameter( "L2D_Min" );
                            prm_family_2DL_USE_MIN = m_familyDocument.FamilyManager.get_Parameter( "Use Minimum Symbol Size" );
                            prm_family_dY = m_familyDocument.FamilyManager.get_Parameter( "dY2D" );
                            prm_family_dX = m_familyDocument.FamilyManager.get_Parameter( "dX2D" );
                            prm_family_ang = m_familyDocument.FamilyManager.get_Parameter( "ang2D" );
                            prm_family_2DH = m_familyDocument.FamilyManager.get_Parameter( "H2D" );
                            try
                            {
                                // The host takes the nested symbol's minimum length, and the flag
                                // is set from the current type. For example, an L2D of 0.3 ft
                                // against a minimum of 0.5 ft gives 1, while an equal or larger
                                // L2D gives 0.
                                if( prm_2DL_MIN != null && prm_family_2DL_MIN != null ) //check the minimum symbol size
                                {
                                    m_familyDocument.FamilyManager.Set( prm_family_2DL_MIN, prm_2DL_MIN.AsDouble() );

                                    if (prm_family_2DL != null)
                                    {
                                        FamilyType familyType;
                                        familyType = m_familyDocument.FamilyManager.CurrentType;
                                        if (familyType != null)
                                        {
                                            if ((double)familyType.AsDouble(prm_family_2DL) < prm_2DL_MIN.AsDouble())
                                            {
                                                m_familyDocument.FamilyManager.Set(prm_family_2DL_USE_MIN, 1);
                                            }
                                            else
                                            {
                                                m_familyDocument.FamilyManager.Set(prm_family_2DL_USE_MIN, 0);
                                            }
                                        }
                                    }
                                }
                            }
                            catch(System.Exception e)
                            {
                                ex2 = e;
                                m_app.WriteJournalComment( "CFamilyCreator/Set 2D family parameters:\n" + ex2.ToString(), false );
                                MessageBox.Show( "Error: association of 2D and 3D parameters.", "MagiCAD Notice:", MessageBoxButtons.OK );
                                return false;
                            }
                            //associate nested 2D symbol to input symbol
                            try
                            {
                                if( prm_2DL != null && prm_family_2DL != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DL, prm_family_2DL );
                                }
                                // L1/L2 and H1/H2 are linked only as whole pairs, so all four
                                // parameters of a pair must exist.
                                if( prm_2DL1 != null && prm_family_2DL1 != null && prm_2DL2 != null && prm_family_2DL2 != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DL1, prm_family_2DL1 );
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DL2, prm_family_2DL2 );
                                }
                                if( prm_2DH1 != null && prm_family_2DH1 != null && prm_2DH2 != null && prm_family_2DH2 != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DH1, prm_family_2DH1 );
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DH2, prm_family_2DH2 );
                                }
                                if( prm_2DW != null && prm_family_2DW != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DW, prm_family_2DW );
                                }
                                if( prm_2DL_MIN != null && prm_family_2DL_MIN != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DL_MIN, prm_family_2DL_MIN );
                                }
                                if( prm_2DL_USE_MIN != null && prm_family_2DL_USE_MIN != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_2DL_USE_MIN, prm_family_2DL_USE_MIN );
                                }
                                if( prm_H2D != null && prm_family_2DH != null )
                                {
                                    m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_H2D, prm_family_2DH );
                                }
                            }
                            catch ( Exception e )
                            {
                                ex1 = e;
                                m_app.WriteJournalComment( "CFamilyCreator/Set 2D family parameters:\n" + ex1.ToString(), false );
                                MessageBox.Show( "Error: association of 2D and 3D parameters.", "MagiCAD Notice:", MessageBoxButtons.OK ); 
                                return false;
                            }
                            //"*Align" type families use these offset and orientation parts of 2D:
                            xyz = new XYZ( 0, 0, 0 );

                            // These three associations are outside the try blocks, so an exception
                            // here leaves the method and the using block rolls the transaction
                            // back.
                            if( nestedSymbol.get_Parameter( "dY2D" ) != null && m_familyDocument.FamilyManager.get_Parameter( "dY2D" ) != null )
                            {
                                prm_dY = nestedSymbol.get_Parameter( "dY2D" );
                                prm_family_dY = m_familyDocument.FamilyManager.get_Parameter( "dY2D" );
                                m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_dY, prm_family_dY );
                            }
                            if( nestedSymbol.get_Parameter( "dX2D" ) != null && m_familyDocument.FamilyManager.get_Parameter( "dX2D" ) != null )
                            {
                                prm_dX = nestedSymbol.get_Parameter( "dX2D" );
                                prm_family_dX = m_familyDocument.FamilyManager.get_Parameter( "dX2D" );
                                m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_dX, prm_family_dX );
                            }
                            if(nestedSymbol.get_Parameter( "ang2D" ) != null && m_familyDocument.FamilyManager.get_Parameter( "ang2D" ) != null )
                            {
                                prm_ang = nestedSymbol.get_Parameter( "ang2D" );
                                prm_family_ang = m_familyDocument.FamilyManager.get_Parameter( "ang2D" );
                                m_familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter( prm_ang, prm_family_ang );
                            }

                            //create new instance of the nested 2D symbol family input symbol. (placed to 0,0,0 in the input 3D file unplaced)
                            try
                            {
                                #region annotation_family
                                // There are three ways to place the instance: a generic annotation
                                // goes into a floor plan view; a model symbol in a non-face-based
                                // family goes at a free point; in a face-based family it goes on
                                // the host element and is turned.
                                if (nestedSymbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericAnnotation) // annotativa family
                                {
                                    if( m_productFamily.hostType == (int)HostType.FaceBased ) //face based
                                    {
                                        // For these face-based part classes the user is warned,
                                        // and choosing Cancel drops the whole 2D step.
                                        if (m_productFamily.partClassId == 504 || m_productFamily.partClassId == 506 ||
                                            m_productFamily.partClassId == 505 || m_productFamily.partClassId == 507)
                                        {
                                            if (MessageBox.Show("This face based family has an annotative symbol.\n" +
                                                        "Annotative symbols become invisible \n if the family is placed on a vertical or sloped face.", "MagiCAD Notice:",
                                                        MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                                            {
                                                return false;
                                            }
                                        }
                                    }

                                    annoSymbolType = (AnnotationSymbolType)nestedSymbol;
                                    viewList = new List<Element>();
                                    // The first floor plan view is used. If there is none,
                                    // planView ends up as the last view in the list, or stays null
                                    // when the list is empty.
                                    viewList = CElementIter.findElementInstances(m_familyDocument, BuiltInCategory.OST_Views);
                                    for ( int i = 0; i < viewList.Count; i++ )
                                    {
                                        if (viewList[i].GetTypeId() != null)
                                        {
                                            planView = (View)viewList[i];
                                            if (planView.ViewType == ViewType.FloorPlan)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    famInstance = m_familyDocument.FamilyCreate.NewFamilyInstance(xyz, nestedSymbol, planView);

                                    if (famInstance.get_Parameter(BuiltInParameter.SYMBOL_DISPLAY_SCALE) != null)
                                    {
                                        // The display scale is set to a fixed value only when the
                                        // instance has that parameter.
                                        famInstance.get_Parameter(BuiltInParameter.SYMBOL_DISPLAY_SCALE).Set(0x00006000);
                                    }
                                }
                                else if( m_productFamily.hostType != (int)HostType.FaceBased ) //no host
                                {
                                    famInstance = m_familyDocument.FamilyCreate.NewFamilyInstance( xyz, nestedSymbol, StructuralType.NonStructural );
                                }
                                else //face host
                                {
                                    //to allow OST_GenericModel family symbols hosting on the vertical or inclined face.
                                    CFamilyCreator.changeWorkPlaneParameter( ref nestedEFamily );
                                    hostElem = CFamilyCreator.getHostedElement( m_familyDocument, true );
                                    famInstance = m_familyDocument.FamilyCreate.NewFamilyInstance( xyz, nestedSymbol, hostElem, StructuralType.NonStructural );
                                    // The axis runs 2 feet up the Z axis from the origin, so the
                                    // rotation of pi/2 turns the symbol 90 degrees
                                    // counterclockwise seen from above.
                                    axis = Line.CreateBound( xyz, xyz.Add( new XYZ( 0, 0, 2 ) ) );
                                    ElementTransformUtils.RotateElement( m_familyDocument, famInstance.Id, axis, Math.PI / 2 ); // 2d to be rotated as a part of the family.
                                }
                                #endregion
                            }
                            catch( Exception e )
                            {
                                ex2 = e;
                                m_app.WriteJournalComment( "CFamilyCreator/Create 2D family instance:\n" + ex2.ToString(), false );
                                MessageBox.Show( "Error: creating new family instance.", "MagiCAD Notice:", MessageBoxButtons.OK );
                                return false;
                            }
                        }
                        else
                        {
                            // The 2D file must contain exactly one type; with zero or several, the
                            // step fails and the transaction is rolled back.
                            MessageBox.Show( "Error: Too few or too many family symbols (2D).", "MagiCAD Notice:", MessageBoxButtons.OK );
                            return false;
                        }
                    }
                    tr.Commit();
                }
			}
			return true;
		}

		/// <summary>
		/// Adds the product's type to the family document: opened from the product's template family
		/// (familyTemplate, else the family template of its category, named after the category) in the
		/// template folder for the first type, the family opened from the project otherwise. The type,
		/// named symbolName, gets the family's and the product's parameters; the product's connectors
		/// are made and set. False, with a journal comment, when a step fails.
		/// </summary>
		protected bool addTypeToFamilyDocument()
		{
			Exception ex = null;
			try
			{
				if( m_isFirstType )
				{
					if( m_productFamily.familyTemplate != null )
					{
						// Only the first type opens a document. Later types use the one that
						// checkSymbolFromProject opened with EditFamily.
						m_familyDocument = m_app.OpenDocumentFile( m_templateFolder + m_productFamily.familyTemplate );
					}
					else
					{
						// The category's name in the project settings is used as the template file
						// name, for example "<folder>\Air Terminals.rft".
						m_familyDocument = m_app.NewFamilyDocument( m_templateFolder + "\\" + m_projectDocument.Settings.Categories[ m_productFamily.builtInCategory ].Name + ".rft" );
					}
				}
				using( Transaction tr = new Transaction( m_familyDocument, "Add type" ) )
				{
					tr.Start();
					// NewType makes the new type current, so all values set in the steps below go
					// to it. The order matters: parameters exist before connectors are associated
					// with them, and connector elements exist before they are linked, turned and
					// given formulas.
					m_familyDocument.FamilyManager.NewType( m_productFamily.symbolName );
					setFamilyParameters();
					addConnectors();
					setRfaParameters();
					linkConnectors();
					fixConnectorOrientation();
					changeConnectorSettings();
					addFormulasToConnectorParams();
					if( ! runPostHandlings() )
					{
						// Returning without committing rolls the type back. A document opened from
						// a template stays in m_familyDocument until Dispose closes it.
						return false;
					}
					tr.Commit();
				}
				return true;
			}
			catch( Exception e )
			{
				// An exception from any step disposes the uncommitted transaction, rolling it
				// back, and is written to the journal.
				ex = e;
				m_app.WriteJournalComment( "CFamilyBuilder/Add type: " + m_productFamily.symbolName + "\n" + ex.ToString(), false );
				return false;
			}
		}

		/// <summary>
		/// Makes each connector of the product that the family doesn't have yet at its place (a
		/// template's own connector there is used) and sets its parameters: fixed values, or
		/// associations with family parameters (added when the family lacks them). A
		/// PositionDirectionParameterized connector is made on the face of its holder
		/// (setConnectorHolder); in a later type of a family whose connectors have position
		/// parameters it only gets this type's place. Any other connector is made on a plane at its
		/// origin facing its direction. A connector the product gives no discipline is the template
		/// family's own.
		/// </summary>
		private void addConnectors()
		{
			FamilyManager familyManager = m_familyDocument.FamilyManager;
			foreach( CRevFamilyConnector connector in m_productFamily.rfaConnectors )
			{
				if( connector.mepDiscipline == 0 )
				{
					continue;
				}
				connector.familyDocument = m_familyDocument;
				Reference planarFace = null;
				// For the first type a holder is used only when the connector has no element yet.
				// For later types it is used only when the family was built with position
				// parameters, and there setConnectorHolder returns null, so no new connector is
				// made.
				if( connector.creationMethod == CConnectorCreationMethod.PositionDirectionParameterized && ( m_isFirstType ? connector.connectorElement == null : m_productFamily.options.connectorsHasPositionParams ) )
				{
					planarFace = setConnectorHolder( connector );
				}
				else if( connector.connectorElement == null )
				{
					// A free connector goes on a new sketch plane whose normal is the connector's
					// direction and which passes through its origin.
					planarFace = new Reference( SketchPlane.Create( m_familyDocument, new Plane( connector.direction, connector.origin ) ) );
				}
				if( planarFace != null )
				{
					if( connector.mepDiscipline == CMepDiscipline.Duct )
					{
						// The duct profile comes from a CONNECTOR_PROFILE_TYPE entry with a value,
						// and is round when there is no such entry.
						CRevElementParam profile = connector.connectorParams.Find( p => p.builtInParam == BuiltInParameter.CONNECTOR_PROFILE_TYPE && p.value != null );
						ConnectorElement.CreateDuctConnector( m_familyDocument, connector.dSystemType, profile == null ? ConnectorProfileType.Round : (ConnectorProfileType)profile.value.valueInt, planarFace );
					}
					else if( connector.mepDiscipline == CMepDiscipline.Pipe )
					{
						ConnectorElement.CreatePipeConnector( m_familyDocument, connector.pSystemType, planarFace );
					}
					else
					{
						ConnectorElement.CreateElectricalConnector( m_familyDocument, connector.eSystemType, planarFace );
					}
					connector.familyDocument = m_familyDocument;
				}
				// Without a connector element there is nothing to take the parameters, so this
				// connector is skipped.
				if( connector.connectorElement == null )
				{
					continue;
				}
				foreach( CRevElementParam revParam in connector.connectorParams )
				{
					Parameter p = connector.connectorElement.get_Parameter( revParam.builtInParam );
					if( p == null )
					{
						continue;
					}
					// A fixed value is written according to its storage type; any type other than
					// Integer or Double is written as a string.
					if( revParam.value != null )
					{
						if( revParam.value.storageType == StorageType.Integer )
						{
							p.Set( revParam.value.valueInt );
						}
						else if( revParam.value.storageType == StorageType.Double )
						{
							p.Set( revParam.value.valueDouble );
						}
						else
						{
							p.Set( revParam.value.valueStr );
						}
						continue;
					}
					CRevFamilyParam familyParam = revParam.associatedFamilyParam;
					// A named family parameter wins over the built-in one. It is created only when
					// it is missing and is not marked isExisting; otherwise a missing parameter
					// leaves the connector parameter unlinked.
					FamilyParameter fprm = familyParam != null ? familyManager.get_Parameter( familyParam.name ) : familyManager.get_Parameter( revParam.associatedBuiltInParam );
					if( fprm == null && familyParam != null && ! familyParam.isExisting )
					{
						fprm = familyManager.AddParameter( familyParam.name, familyParam.group, familyParam.type, familyParam.isInstanceParam );
					}
					if( fprm != null )
					{
						familyManager.AssociateElementParameterToFamilyParameter( p, fprm );
					}
				}
			}
		}

		/// <summary>
		/// Places a connector through its holder family. For the first type the holder family
		/// (holderFamilyName + ".rfa" in the template folder) is loaded once and an instance of
		/// holderSymbolName is placed for the connector, each of its holder parameters associated
		/// with its family parameter (added when the family lacks it). The family parameters then get
		/// this type's values, the connector's origin and direction in polar form. Returns the holder
		/// instance's face to make the connector on, or null in a later type, which has it already.
		/// </summary>
		private Reference setConnectorHolder( CRevFamilyConnector connector )
		{
			FamilyManager familyManager = m_familyDocument.FamilyManager;
			FamilyInstance holder = null;
			if( m_isFirstType )
			{
				// The holder family is loaded only once per family document; later connectors
				// reuse it.
				Family holderFamily = CElementIter.findFamily( m_familyDocument, connector.holderFamilyName );
				if( holderFamily == null )
				{
					using( AutomaticFamilyLoadOptions op = new AutomaticFamilyLoadOptions() )
					{
						m_familyDocument.LoadFamily( m_templateFolder + "\\" + connector.holderFamilyName + ".rfa", op, out holderFamily );
					}
				}
				// If no type has holderSymbolName, holder stays null: nothing is placed and null
				// is returned. If several types have that name, an instance is placed for each and
				// the last one is used.
				foreach( FamilySymbol symbol in holderFamily.Symbols )
				{
					if( symbol.Name == connector.holderSymbolName )
					{
						holder = m_familyDocument.FamilyCreate.NewFamilyInstance( XYZ.Zero, symbol, StructuralType.NonStructural );
					}
				}
			}
			// The polar form: concLocR is the distance of the origin from the family's origin in feet,
			// concLocTheta its angle from the Z axis and concLocPhi the angle of its projection on the
			// XY plane from the X axis, towards Y; concDirTheta and concDirPhi give the direction the
			// same way. Angles are in radians.
			Dictionary<string, double> polar = new Dictionary<string, double>();
			// Example: an origin of (3, 4, 0) ft gives concLocR 5, concLocTheta atan2(5, 0) = pi/2
			// and concLocPhi atan2(4, 3) = 0.927. A direction of (0, 0, 1) gives concDirTheta 0
			// and concDirPhi atan2(0, 0) = 0.
			polar[ "concLocR" ] = connector.origin.GetLength();
			polar[ "concLocTheta" ] = polarTheta( connector.origin );
			polar[ "concLocPhi" ] = Math.Atan2( connector.origin.Y, connector.origin.X );
			polar[ "concDirTheta" ] = polarTheta( connector.direction );
			polar[ "concDirPhi" ] = Math.Atan2( connector.direction.Y, connector.direction.X );
			foreach( CRevElementParam holderParam in connector.holderParams )
			{
				CRevFamilyParam familyParam = holderParam.associatedFamilyParam;
				// In a later type holder is null, so an existing parameter only gets this type's
				// value and a missing one is left alone.
				FamilyParameter fprm = familyManager.get_Parameter( familyParam.name );
				if( holder != null )
				{
					if( fprm == null )
					{
						fprm = familyManager.AddParameter( familyParam.name, familyParam.group, familyParam.type, familyParam.isInstanceParam );
					}
					familyManager.AssociateElementParameterToFamilyParameter( holder.get_Parameter( holderParam.name ), fprm );
				}
				if( fprm != null )
				{
					// Every holder parameter name must be one of the five keys above; any other
					// name throws KeyNotFoundException.
					familyManager.Set( fprm, polar[ holderParam.name ] );
				}
			}
			return holder == null ? null : new Reference( holder );
		}

		// The angle of a vector from the Z axis
		private static double polarTheta( XYZ v )
		{
			// Uses atan2 so the result stays in 0..pi. For example, (1, 0, 1) gives pi/4, (0, 0,
			// -1) gives pi, and the zero vector gives 0.
			return Math.Atan2( Math.Sqrt( v.X * v.X + v.Y * v.Y ), v.Z );
		}

		/// <summary>
		/// Gives the family's solids the visibility the product asks for (geometryVisibility: the
		/// views and detail levels they show in).
		/// </summary>
		protected bool setGeometryVisibility()
		{
			// Only Extrusion elements are changed; other kinds of geometry keep their visibility.
			// The method always returns true.
			foreach( Element solid in new FilteredElementCollector( m_familyDocument ).OfClass( typeof( Extrusion ) ) )
			{
				StaticUtils.setParameter( solid, m_productFamily.geometryVisibility, BuiltInParameter.GEOM_VISIBILITY_PARAM );
			}
			return true;
		}

		/// <summary>
		/// Draws the product's air arrow (air terminals and cooling beams have one) from the air-arrow
		/// template and nests it in the family. True when there is nothing to do: no arrow, no family
		/// document (a type added in the project), or the arrow already nested for an earlier type.
		/// </summary>
		protected bool addAirFlowArrows()
		{
			CMcSymbolModel* airArrow = null;
			if( m_productFamily is CAirTerminalFamily )
			{
				// Air terminals and cooling beams are the only product kinds checked; any other
				// product has no arrow.
				airArrow = ((CAirTerminalFamily)m_productFamily).airArrowSymbol;
			}
			else if( m_productFamily is CCoolingBeamFamily )
			{
				airArrow = ((CCoolingBeamFamily)m_productFamily).airArrowSymbol;
			}
			if( airArrow == null || m_familyDocument == null )
			{
				return true;
			}
			// Any family of the detail component category counts as the arrow already being there;
			// the check is by category only.
			foreach( Element e in CElementIter.findElements( m_familyDocument, typeof( Family ) ) )
			{
				if( ((Family)e).FamilyCategory.Id.IntegerValue == (int)BuiltInCategory.OST_DetailComponents )
				{
					return true;
				}
			}
			// The result of drawing the arrow is returned as the method's result.
			return CFamilyCreator.placeSymbolTo3DRFA( m_familyDocument, m_productFamily.partClassId, airArrow, m_templateFolder, 0, 0 );
		}

		/// <summary>
		/// Revit makes the room calculation point of a room-based family at the family's origin; the
		/// product data gives it no other place, so it is left there.
		/// </summary>
		protected void placeRoomPoint()
		{
		}

		/// <summary>
		/// Loading closes the family document and clears it, so a builder can load its family only
		/// once. The loaded type named symbolName is returned, after its duct connector is fixed
		/// for static products. Null is returned when loading fails or no type has that name.
		/// </summary>
		public virtual FamilySymbol loadToProject( Document project )
		{
			FamilySymbol fsymbol = null;
			IEnumerator enumerator = null;
			Family loadedFamily = null;

			enumerator = null;
			fsymbol = null;

			loadedFamily = loadFamily( ref m_familyDocument, project, m_productFamily.familyName );
		
			if( loadedFamily == null )
			{
				return null;
			}
			enumerator = loadedFamily.Symbols.GetEnumerator();
			try {
				while( enumerator.MoveNext() ) {
					fsymbol = (FamilySymbol)enumerator.Current;
					if(fsymbol.Name == m_productFamily.symbolName)
					{
						if(m_productFamily.isStatic)
						{
							CFamilyBuilderStatic.fixDuctConnector( fsymbol, m_productFamily.partClassId );
						}
						return fsymbol;
					}
				}
			} finally {
				// The non-generic enumerator of Symbols is disposed if it supports IDisposable,
				// even when the loop returns early.
				IDisposable ed = enumerator as IDisposable;
				if ( ed != null ) {
					ed.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// rfaParams holds "name=value" entries separated by ';', with values in millimetres that
		/// are passed through mmTofeet. Example: "L2D=600;W2D=300" sets L2D and W2D of the current
		/// type. Entries without '=' or with an empty name are skipped, and so are missing,
		/// read-only or formula-driven parameters. Text after a second '=' is ignored.
		/// </summary>
		protected void setRfaParameters()
		{
			Unit mmConv = null;
			string[] nameValue, param2Arr;
			short i;
			nameValue = null;
			param2Arr = null;
			Autodesk.Revit.DB.FamilyParameter fprm = null;
			Autodesk.Revit.DB.FamilyParameter fprm_min = null;
			Autodesk.Revit.DB.FamilyParameter fprm_use_min = null;
			Autodesk.Revit.DB.FamilyParameter fprm_2D = null;

			Autodesk.Revit.DB.FamilyType currentType = null;
			mmConv = new Unit();

			param2Arr = m_productFamily.rfaParams.Split( new char[] {';'});
			for( i = 0; i < param2Arr.Length; i++ )
			{
				if(param2Arr[i].Contains("="))
				{
					nameValue = param2Arr[i].Split(new char[] {'='});
					if( nameValue[0] != "" )
					{
						fprm = m_familyDocument.FamilyManager.get_Parameter( nameValue[0]);
						if( fprm != null && ! fprm.IsReadOnly && ! fprm.IsDeterminedByFormula )
						{
							m_familyDocument.FamilyManager.Set( fprm, mmConv.mmTofeet(StaticUtils.StringToDouble( nameValue[1] ) ) );
						}
					}
				}
			}
			// Once the values are set, the flag is recomputed for the current type: 1 when L2D is
			// less than L2D_Min, and 0 when it is equal or larger.
			fprm_min = m_familyDocument.FamilyManager.get_Parameter( "L2D_Min" );
			fprm_use_min = m_familyDocument.FamilyManager.get_Parameter( "Use Minimum Symbol Size" );
			fprm_2D = m_familyDocument.FamilyManager.get_Parameter( "L2D" );
			if( fprm_min != null && fprm_use_min != null && fprm_2D != null )
			{
				currentType = m_familyDocument.FamilyManager.CurrentType;
				if( currentType != null )
				{
					if( (double)currentType.AsDouble( fprm_2D ) < (double)currentType.AsDouble( fprm_min ) )
					{
						m_familyDocument.FamilyManager.Set( fprm_use_min, 1 );
					}
					else
					{
						m_familyDocument.FamilyManager.Set( fprm_use_min, 0 );
					}
				}
			}
		}

		/// <summary>
		/// Does the same as setRfaParameters, but on a type's parameters in the project, so it
		/// needs an open project transaction. There is no formula check here, only the read-only
		/// check.
		/// </summary>
		protected void setParamsFamilySymbol( CProductFamily productFamily, ref FamilySymbol familySymbol )
		{
			Unit mmConv = null;
			string[] nameValue, param2Arr;
			short i;
			nameValue = null;
			param2Arr = null;
			Parameter p = null;
			Parameter prm_min = null;
			Parameter prm_use_min = null;
			Parameter prm_2D = null;
			mmConv = new Unit();

			param2Arr = productFamily.rfaParams.Split( new char[] {';'});
			for( i = 0; i < param2Arr.Length; i++ )
			{
				if(param2Arr[i].Contains("="))
				{
					nameValue = param2Arr[i].Split(new char[] {'='});
					if( nameValue[0] != "" )
					{
						p = familySymbol.get_Parameter( nameValue[0]);
						if( p != null && ! p.IsReadOnly )
						{
							p.Set( mmConv.mmTofeet( StaticUtils.StringToDouble( nameValue[1] ) ) );
						}
					}
				}
			}
			prm_min = familySymbol.get_Parameter( "L2D_Min" );
			prm_use_min = familySymbol.get_Parameter( "Use Minimum Symbol Size" );
			prm_2D = familySymbol.get_Parameter( "L2D" );
			if( prm_min != null && prm_use_min != null && prm_2D != null )
			{
				if( prm_2D.AsDouble() < prm_min.AsDouble())
				{
					prm_use_min.Set( 1 );
				}
				else
				{
					prm_use_min.Set( 0 );
				}
			}
		}

		/// <summary>
		/// Only pipe and duct accessories with exactly two connectors are linked, the first to the
		/// second. It runs after addConnectors, so their elements exist. Revit errors are written
		/// to the journal and do not stop the type from being added.
		/// </summary>
		protected void linkConnectors()
		{
			Autodesk.Revit.Exceptions.InvalidOperationException ioe = null;
			Autodesk.Revit.Exceptions.ArgumentException ex = null;
			ioe = null;
			ex = null;
			if( m_productFamily.builtInCategory == BuiltInCategory.OST_PipeAccessory ||
				m_productFamily.builtInCategory == BuiltInCategory.OST_DuctAccessory )
			{
				if( m_productFamily.rfaConnectors.Count == 2 )
				{
					try
					{
						m_productFamily.rfaConnectors[ 0 ].connectorElement.SetLinkedConnectorElement( m_productFamily.rfaConnectors[ 1 ].connectorElement );
					}
					catch( Autodesk.Revit.Exceptions.InvalidOperationException f )
					{
						ioe = f;
						m_app.WriteJournalComment( "CFamilyBuilder::linkConnectors exception: " + ioe.ToString(), false );
					}
					catch ( Autodesk.Revit.Exceptions.ArgumentException g )
					{
						ex = g;
						m_app.WriteJournalComment( "CFamilyBuilder::linkConnectors exception: " + ex.ToString(), false );
					}
				}
			}
		}

		/// <summary>
		/// Each connector is given the application and document before get is called; only those
		/// for which get succeeds with the duct discipline are turned.
		/// </summary>
		protected void fixConnectorOrientation()
		{
			CRevFamilyConnector revFamConnector = null;
			foreach(CRevFamilyConnector connector in m_productFamily.rfaConnectors)
			{
				revFamConnector = connector;
				revFamConnector.revApplication = m_app;
				revFamConnector.familyDocument = m_familyDocument;
				if( revFamConnector.get( revFamConnector.origin, revFamConnector.direction, CMepDiscipline.Duct ) )
				{   
					revFamConnector.rectConnectorRotation();
				} 
			}
		}

		/// <summary>
		/// Built-in values are set on the owner family, and a room-based setting also calls
		/// placeRoomPoint. Product family parameters are added when missing. A parameter whose
		/// storage type is not Integer, Double or String gets no value.
		/// </summary>
		protected void setFamilyParameters()
		{
			CFamilyParameter fparam = null;
			FamilyParameter rfaParam = null;
			CBuiltInParam bParam = null;
			Parameter p = null;
			foreach( CBuiltInParam builtInFamilyParam in m_productFamily.builtInFamilyParams )
			{
				bParam = builtInFamilyParam;
				p = m_familyDocument.OwnerFamily.get_Parameter( bParam.builtInParamDef );
				p.Set( bParam.valueInt );
				if( bParam.builtInParamDef == BuiltInParameter.FAMILY_ROOM_BASED )
				{
					placeRoomPoint();
				}
			}
			foreach( CFamilyParameter familyParam in m_productFamily.familyParams )
			{
				fparam = familyParam;
				rfaParam = m_familyDocument.FamilyManager.get_Parameter( fparam.name );
				if(rfaParam == null)
				{
					rfaParam = m_familyDocument.FamilyManager.AddParameter( fparam.name, fparam.group, fparam.type, fparam.isInstanceParam );
				}
				// A parameter gets either its value, chosen by its storage type, or its formula.
				if( fparam.formula == null )
				{
					if( rfaParam.StorageType == StorageType.Integer )
					{
						m_familyDocument.FamilyManager.Set( rfaParam, fparam.valueInt );
					}
					if( rfaParam.StorageType == StorageType.Double )
					{
						m_familyDocument.FamilyManager.Set( rfaParam, fparam.valueDouble );
					}
					if( rfaParam.StorageType == StorageType.String )
					{
						m_familyDocument.FamilyManager.Set( rfaParam, fparam.valueStr );
					}
				}
				else
				{
					m_familyDocument.FamilyManager.SetFormula( rfaParam, fparam.formula );
				}
			}
		}

		/// <summary>
		/// The family is saved under its cleaned name in the temporary folder and loaded from
		/// there. In every case, including an early return or an exception, the finally block
		/// closes loadedDoc, clears the caller's variable through ref and deletes the temporary
		/// file.
		/// </summary>
		protected Family loadFamily( ref Document loadedDoc, Document destDoc, string familyName )
		{
			string filePath = null;
			Family projectFamily = null;
			AutomaticFamilyLoadOptions op = null;
			Exception ex = null;
			projectFamily = null;
			filePath = String.Copy( familyName );
			StaticUtils.RemoveIllegalRfaCharacters( ref filePath );
			filePath = StaticUtils.getTempPath() + "\\" + filePath + ".rfa";
			try
			{
				op = new AutomaticFamilyLoadOptions();
				if( ! StaticUtils.saveDocumentAs( loadedDoc, filePath ) )
				{
					return null;
				}
				destDoc.LoadFamily( filePath, op, out projectFamily );
			}
			catch( Exception e )
			{
				ex = e;
				m_app.WriteJournalComment( "CFamilyBuilder/Load doc\n"+ ex.ToString(), false );
				return null;
			}
			finally
			{
				loadedDoc.Close( false );
				loadedDoc = null;
				if( op != null )
				{
					op.Dispose();
				}
				StaticUtils.deleteDiskFile( filePath );
 			}
			return projectFamily;
		}

		protected bool changeConnectorSettings()
		{
			bool isSuccess = false;
			List<Element> connectors = null;
			List<Element> connectors2 = null;

			ConnectorElement connector = null;
			ConnectorElement pConnector = null;
			connector = null;
			connectors2 = null;
			pConnector = null;

			// The type must match exactly, so products of classes derived from these two get no
			// changes.
			if( m_productFamily.GetType() == typeof( CRadiatorFamily ) )
			{
				connectors = CElementIter.findFamilyConnectors( m_familyDocument );
				if( connectors.Count > 0 )
				{
					//fix the bad connector position if the connector position is equal or bigger than distance between them:
					if( m_productFamily.partClassId == 301 ) //radiatorHW
					{
						foreach( ConnectorElement conn in connectors )
						{
							connector = conn;
							if( connector.IsPrimary )
							{
								// Part class 301 gives the primary connectors system classification 7,
								// while 302 and the NH water point use 19.
								isSuccess = StaticUtils.setParameter( connector, (short)7, BuiltInParameter.RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM );
							}
						}
					}
					else if( m_productFamily.partClassId == 302 ) //radiatorWH
					{
						foreach( ConnectorElement conn in connectors )
						{
							connector = conn;
							if( connector.IsPrimary )
							{
								isSuccess = StaticUtils.setParameter( connector, (short)19, BuiltInParameter.RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM );
							}
						}
					}
				}
			}
			if( m_productFamily.GetType() == typeof( CWaterPointFamily ) )
			{
				connectors2 = CElementIter.findFamilyConnectors( m_familyDocument );
				// Applies only to an NH water point of part class 309 that has a single connector.
				if( connectors2.Count == 1 && m_productFamily.partClassId == 309 && m_productFamily.deviceType == "NH" ) // NH: one connector when selected only cold water.
				{
					foreach( ConnectorElement conn in connectors2 )
					{
						pConnector = conn;
						isSuccess = StaticUtils.setParameter( pConnector, (short)19, BuiltInParameter.RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM );
					}
				}
			}
			// Returns the result of the last setParameter call, and false when no connector was
			// changed.
			return isSuccess;
		}

		/// <summary>
		/// Runs after the connectors are associated, so the family parameters already exist. A
		/// formula is set only when its parameter is found and the formula is not empty. The first
		/// exception is journaled and ends the loop, so any remaining formulas are not set.
		/// </summary>
		protected void addFormulasToConnectorParams()
		{
			CRevElementParam revParam = null;
			FamilyParameter constraintPrm = null;
			Exception ex = null;
			try
			{
				foreach( CRevFamilyConnector revConnector in m_productFamily.rfaConnectors )
				{
					foreach( CRevElementParam revParameter in revConnector.connectorParams )
					{
						revParam = revParameter;

						if( revParam.associatedFamilyParam == null )
						{
							continue;
						}
						if( string.IsNullOrEmpty( revParam.associatedFamilyParam.formula ) == false )
						{
							constraintPrm = m_familyDocument.FamilyManager.get_Parameter( revParam.associatedFamilyParam.name );
							if( constraintPrm != null )
							{
								m_familyDocument.FamilyManager.SetFormula( constraintPrm, revParam.associatedFamilyParam.formula );
							}
						}
					}
				}
			}
			catch( System.Exception e )
			{
				ex = e;
				m_familyDocument.Application.WriteJournalComment( "CFamilyBuilder::addFormulasToConnectorParams exception:\n" + ex.ToString(), false );
			}
		}

		/// <summary>
		/// With disposing false nothing is done. Otherwise an open family document is closed
		/// without saving.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				closeFamilyDocument();
			}
		}
    }
}
