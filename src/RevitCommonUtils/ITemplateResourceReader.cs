/*
 * Exposes a template's family category, generic template name, connector holder and three
 * string-keyed parameter tables; loadParametersToProperties and isValid report success as one-byte
 * marshalled booleans.
 */
using System.Collections.Generic;

namespace Welvidor.RevitCommonUtils
{
	public interface ITemplateResourceReader
	{
		string FamilyCategory { get; }

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool loadParametersToProperties();

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool isValid();

		string GenaricTemplateName { get; }

		string ConnectorHolder { get; }

		Dictionary<string, CFamilyParameter> FamilyParams { get; }

		Dictionary<string, CBuiltInParam> BuiltInParameters { get; }

		Dictionary<string, CSharedParam> FamilySharedParameters { get; }
	}
}
