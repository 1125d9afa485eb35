using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Welvidor.RevitCommonUtils
{
	/// <summary>
	/// Builder of a parametric family: its geometry follows its type parameters, so the first type is
	/// made in the family document and a later one is a copy of a type of the family in the project,
	/// given the product's rfa parameters.
	/// </summary>
	public unsafe class CFamilyBuilderParametric : CFamilyBuilder
	{
		public CFamilyBuilderParametric( Application application, Document projectDocument, CQbase* qb, string templateFolder, CProductFamily productFamily )
			: base( application, projectDocument, qb, templateFolder, productFamily )
		{
		}

		public override bool addType()
		{
			if( m_familyInProject == null )
			{
				return addTypeToFamilyDocument();
			}
			foreach( FamilySymbol symbol in m_familyInProject.Symbols )
			{
				m_currentType = (FamilySymbol)symbol.Duplicate( m_productFamily.symbolName );
				setParamsFamilySymbol( m_productFamily, ref m_currentType );
				return true;
			}
			return false;
		}

		protected override bool runPostHandlings()
		{
			return setGeometryVisibility();
		}

		/// <summary>
		/// A type added in the project is there already; a new family is loaded.
		/// </summary>
		public override FamilySymbol loadToProject( Document project )
		{
			if( m_familyDocument == null )
			{
				return m_currentType;
			}
			return base.loadToProject( project );
		}
	}
}
