using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Welvidor.RevitCommonUtils
{
	/// <summary>
	/// Builder of a static family: every type is a type of the family document, a new one added to the
	/// family opened from the project (checkSymbolFromProject) and the family loaded again.
	/// </summary>
	public unsafe class CFamilyBuilderStatic : CFamilyBuilder
	{
		public CFamilyBuilderStatic( Application application, Document projectDocument, CQbase* qb, string templateFolder, CProductFamily productFamily )
			: base( application, projectDocument, qb, templateFolder, productFamily )
		{
		}

		public override bool addType()
		{
			return addTypeToFamilyDocument();
		}

		protected override bool runPostHandlings()
		{
			return setGeometryVisibility();
		}

		/// <summary>
		/// Nothing is left to fix on the loaded type: addType has set the duct connectors' sizes, flow
		/// and rotation in the family document.
		/// </summary>
		public static void fixDuctConnector( FamilySymbol symbol, int partClassId )
		{
		}
	}
}
