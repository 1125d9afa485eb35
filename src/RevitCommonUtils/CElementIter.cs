/*
 * Static lookup helpers that query a Revit Document with a new FilteredElementCollector on each
 * call, narrowing by category, class, element type status or name, with most name checks ignoring
 * case. The composite lookups build on the simpler ones: findFamily by category goes through
 * findFamilies and findFamilySymbols, mechanicalSystemType goes through elementTypes, and the
 * productFamilySymbol overloads first resolve a Family and then scan its symbols for parameter
 * values read via StaticUtils.getParameter. The class holds no state, so the methods can be called
 * in any order. Single-result lookups return null when nothing matches, and list lookups return an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using MATH = System.Math;

namespace Welvidor.RevitCommonUtils
{
	// this class contains the implementation of functions that look for revit objects

	public class CElementIter
	{
		// methods to get FamilySymbol

		public static FamilySymbol findFamilySymbol( Document document, BuiltInCategory category, string familyName, string symbolName )
		{
			// Only elements that are both in the given category and of class FamilySymbol pass, so
			// the cast to FamilySymbol below yields a symbol for every element that is visited.
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new LogicalAndFilter( new ElementCategoryFilter( category ), new ElementClassFilter( typeof( FamilySymbol ) ) ) ).ToElements() )
			{
				FamilySymbol fs = element as FamilySymbol;
				// Both the type name and its family's name must match, ignoring case, and the
				// first symbol found is returned.
				if( element.Name.Equals( symbolName, StringComparison.OrdinalIgnoreCase ) && fs.Family.Name.Equals( familyName, StringComparison.OrdinalIgnoreCase ) )
					return fs;
			}
			return null;
		}

		/// <summary>
		/// Families are found through their symbols, because families are only reached via the
		/// symbols collected in the category. A family with no symbols in that category is
		/// therefore not found.
		/// </summary>
		public static Family findFamily( Document document, BuiltInCategory category, string familyName )
		{
			List<Family> families = findFamilies( document, category );
			foreach( Family f in families )
			{
				if( f.Name.Equals( familyName, StringComparison.OrdinalIgnoreCase ) )
					return f;
			}
			return null;
		}

		public static Family findFamily( Document document, string familyName )
		{
			// Unlike the category overload, this one scans every Family element in the document
			// and returns the first whose name matches, ignoring case.
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new ElementClassFilter( typeof( Family ) ) ).ToElements() )
			{
				Family f = element as Family;
				if( element.Name.Equals( familyName, StringComparison.OrdinalIgnoreCase ) )
					return f;
			}
			return null;
		}

		public static List<Family> findFamilies( Document document, BuiltInCategory category )
		{
			List<FamilySymbol> symbols = findFamilySymbols( document, category );
			Dictionary<string, Family> result = new Dictionary<string, Family>();
			foreach( FamilySymbol symbol in symbols )
			{
				// Symbols are keyed by family name, so several types of one family collapse into a
				// single entry, and the first symbol seen for each name supplies the Family.
				if( symbol != null && !result.ContainsKey( symbol.Family.Name ) ) result.Add( symbol.Family.Name, symbol.Family );
			}
			return new List<Family>( result.Values );
		}

		public static List<Family> findFamilies( Document document, string familyName )
		{
			List<Family> families = new List<Family>();
			// Every family whose name matches is collected, ignoring case, so callers get all
			// matches rather than only the first.
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new ElementClassFilter( typeof( Family ) ) ).ToElements() )
			{
				if( element.Name.Equals( familyName, StringComparison.OrdinalIgnoreCase ) )
					families.Add( (Family)element );
			}
			return families;
		}

		public static List<FamilySymbol> findFamilySymbols( Document document, BuiltInCategory category )
		{
			List<FamilySymbol> symbols = new List<FamilySymbol>();
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new LogicalAndFilter( new ElementCategoryFilter( category ), new ElementClassFilter( typeof( FamilySymbol ) ) ) ).ToElements() )
			{
				symbols.Add( (FamilySymbol)element );
			}
			return symbols;
		}

		public static List<FamilySymbol> findFamilySymbols( Document document )
		{
			List<FamilySymbol> symbols = new List<FamilySymbol>();
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new ElementClassFilter( typeof( FamilySymbol ) ) ).ToElements() )
			{
				symbols.Add( (FamilySymbol)element );
			}
			return symbols;
		}

		public static List<Element> findElementInstances( Document document, BuiltInCategory category )
		{
			List<Element> instances = new List<Element>();
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new ElementCategoryFilter( category ) ).ToElements() )
			{
				// Only elements that report a valid type id are kept.
				if( element.GetTypeId() != ElementId.InvalidElementId )
					instances.Add( element );
			}
			return instances;
		}

		// Finds connectors in a family document
		public static List<Element> findFamilyConnectors( Document document )
		{
			// Connectors as elements exist only in family documents. For a project document the
			// method returns null, not an empty list.
			if( !document.IsFamilyDocument )
				return null;

			// get Connectors from the family document
			ElementCategoryFilter categoryFilter = new ElementCategoryFilter( BuiltInCategory.OST_ConnectorElem );
			FilteredElementCollector collectorConnectors = new FilteredElementCollector( document );
			collectorConnectors.WherePasses( categoryFilter );
			IList<Element> allConnectors = collectorConnectors.ToElements();

			List<Element> ret = new List<Element>();
			// The collector's results are copied into a new List so that callers get a mutable
			// List<Element>.
			foreach( Element e in allConnectors )
				ret.Add( e );

			return ret;
		}

		public static List<Element> elements( Document document, BuiltInCategory category )
		{
			FilteredElementCollector collector = new FilteredElementCollector( document );
			ElementCategoryFilter filter = new ElementCategoryFilter( category );
			collector.WherePasses( filter );
			// The result of ToElements is cast directly to List<Element> rather than being copied.
			return (List<Element>)collector.ToElements();
		}

		public static List<ElementType> elementTypes( Document document, BuiltInCategory category, string elementTypeName )
		{
			List<ElementType> listFilter = new List<ElementType>();
			// Types are fetched for the whole category and then filtered by name in memory,
			// ignoring case.
			List<ElementType> types = elementTypes( document, category );
			foreach( ElementType elementType in types )
				if( elementType.Name.Equals( elementTypeName, StringComparison.OrdinalIgnoreCase ) )
					listFilter.Add( elementType );
			IDisposable disposable = types as IDisposable;
			if( disposable != null )
				disposable.Dispose();
			return listFilter;
		}

		public static List<ElementType> elementTypes( Document document, BuiltInCategory category )
		{
			FilteredElementCollector collector = null;
			IList<Element> elements = null;
			List<ElementType> listFilter = new List<ElementType>();

			// any element can be an ElementType
			collector = new FilteredElementCollector( document );
			// WhereElementIsElementType limits the results to type elements, which is why each one
			// can be cast to ElementType.
			collector.WhereElementIsElementType().WherePasses( new ElementCategoryFilter( category ) );
			elements = collector.ToElements();
			foreach( Element e in elements )
				listFilter.Add( (ElementType)e );
			return listFilter;
		}

		public static List<MechanicalSystem> mechanicalSystems( Document document, DuctSystemType systemType )
		{
			FilteredElementCollector collector = new FilteredElementCollector( document );
			collector.WherePasses( new ElementClassFilter( typeof( MechanicalSystem ) ) );
			IList<Element> mechanicSystems = collector.ToElements();
			List<MechanicalSystem> ret = new List<MechanicalSystem>();
			for( int i = 0; i < mechanicSystems.Count; i++ )
			{
				MechanicalSystem mechSystem = (MechanicalSystem)mechanicSystems[i];
				// Systems whose type differs from systemType are skipped, and so are those flagged
				// as the default system, leaving only the matching systems that are not default.
				if( mechSystem != null && mechSystem.SystemType == systemType && mechSystem.IsDefaultSystem == false )
					ret.Add( mechSystem );
			}
			return ret;
		}


		public static MechanicalSystem mechanicalSystem( Document document, DuctSystemType systemType, string sysName )
		{
			List<MechanicalSystem> systems = mechanicalSystems( document, systemType );
			foreach( MechanicalSystem sys in systems )
			{
				// The system name is compared with case-sensitive equality, unlike the family and
				// type lookups above.
				if( sys.Name.Equals( sysName ) )
					return sys;
			}
			return null;
		}

		public static MechanicalSystemType mechanicalSystemType( Document document, string systemTypeName )
		{
			MechanicalSystemType mechanicalSystemType = null;
			// Candidates are the duct system category types whose name matches systemTypeName,
			// ignoring case.
			List<ElementType> types = elementTypes( document, BuiltInCategory.OST_DuctSystem, systemTypeName );
			if( types.Count > 0 )
			{
				foreach( ElementType elementType in types )
				{
					try
					{
						// A candidate that is not a MechanicalSystemType throws
						// InvalidCastException, which is swallowed and leaves the variable null.
						// The loop therefore returns the first candidate that casts.
						mechanicalSystemType = (MechanicalSystemType)elementType;
					}
					catch( InvalidCastException )
					{ }

					if( mechanicalSystemType != null )
						return mechanicalSystemType;
				}
			}
			return null;
		}

		// Returns the family symbol that matches the product code and the connection size
		// connection size is in millimetres
		public static FamilySymbol productFamilySymbol( Document document, Family family, string productCode, double connectionSize )
		{
			FamilySymbol familySymbol = null;
			foreach( FamilySymbol symbol in family.Symbols )
			{
				familySymbol = symbol;
				string code = null;
				// Only symbols that have a magiProductCode parameter equal to productCode go on to
				// the size check.
				if( StaticUtils.getParameter( familySymbol, ref code, "magiProductCode" ) )
				{
					if( code.Equals( productCode ) )
					{
						double v = 0.0d;
						// MC_R1 is read as a length in Revit's internal unit of feet.
						StaticUtils.getParameter( familySymbol, ref v, "MC_R1" );
						// The value is converted to millimetres (304.8 mm per foot) and rounded to
						// one decimal. For example, MC_R1 of 0.5 ft gives 152.4, which matches a
						// connectionSize of 304.8 because that value is halved below.
						v = MATH.Round( v * 304.8d, 1 );
						// MC_R1 is compared as a radius against half of the connection size. The
						// comparison uses exact equality, so the two values must agree to the
						// rounded decimal.
						if( v == connectionSize / 2 )
							return familySymbol;
					}
				}
			}
			return null;
		}

		public static FamilySymbol productFamilySymbol( Document document, BuiltInCategory category, string familyName, string productCode, double connectionSize )
		{
			Family family = null;
			family = findFamily( document, category, familyName );
			// If the family is not found, null is returned without scanning any symbols.
			if( family == null )
				return null;
			return productFamilySymbol( document, family, productCode, connectionSize );
		}

		// Returns the family symbol that matches the product id
		public static FamilySymbol productFamilySymbol( Document document, Family family, string productId )
		{
			// The symbol set is walked with an explicit enumerator so that it can be disposed in
			// the finally block, even when a match returns early.
			System.Collections.IEnumerator enumerator = family.Symbols.GetEnumerator();
			FamilySymbol familySymbol = null;
			try
			{
				while( enumerator.MoveNext() )
				{
					familySymbol = (FamilySymbol)enumerator.Current;
					string id = null;
					if( StaticUtils.getParameter( familySymbol, ref id, "magiProductId" ) )
					{
						// The first symbol whose magiProductId equals productId, compared
						// case-sensitively, is returned.
						if( id.Equals( productId ) )
							return familySymbol;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if( disposable != null )
					disposable.Dispose();
			}
			return null;
		}

		public static FamilySymbol productFamilySymbol( Document document, BuiltInCategory category, string familyName, string productId )
		{
			Family family = null;
			family = findFamily( document, category, familyName );
			if( family == null )
				return null;
			return productFamilySymbol( document, family, productId );
		}

		public static List<Element> findElements( Document document, BuiltInCategory category, string elementName )
		{
			List<Element> result = new List<Element>();
			List<Element> instances = findElementInstances( document, category );
			foreach( Element e in instances )
			{
				// Names are compared with case-sensitive ==, and only elements accepted by
				// findElementInstances are considered.
				if( e.Name == elementName )
					result.Add( e );
			}
			return result;
		}

		public static List<Element> findElements( Document document, Type type )
		{
			List<Element> elements = new List<Element>();
			foreach( Element element in new FilteredElementCollector( document ).WherePasses( new ElementClassFilter( type ) ).ToElements() )
			{
				// Elements whose Id equals InvalidElementId are left out of the result.
				if( element.Id != ElementId.InvalidElementId )
					elements.Add( element );
			}
			return elements;
		}

		public static DimensionType findDimensionType( Document familyDoc, DimensionStyleType dimensionStyleType )
		{
			DimensionType dimensionTypeDown = null;
			// All DimensionType elements are collected, and the first one with the requested
			// StyleType is returned.
			List<Element> dimensionTypeList = findElements( familyDoc, typeof( DimensionType ) );
			foreach( Element dt in dimensionTypeList )
			{
				dimensionTypeDown = dt as DimensionType;
				if( dimensionTypeDown.StyleType == dimensionStyleType )
					return dimensionTypeDown;
			}
			return null;
		}
	}
}
