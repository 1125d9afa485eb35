/*
 * Describes an air terminal product family that holds a native duct size and an air-arrow symbol
 * next to the base CProductFamily data. setRfaParams fills missing parameters for the duct
 * connector range 201..259 only when the parameter string is empty. setConnectorParams then reads
 * that string to decide which size parameters each connector gets. Connectors whose type is
 * outside 201..259 are left alone there and reported by skipConnector. Both native pointers are
 * freed through releaseNative from either Dispose path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Welvidor.RevitCommonUtils
{
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Mechanical;
	using System.Runtime.InteropServices;
	using System.Runtime.ExceptionServices;
	public class CAirTerminalFamily : CProductFamily
	{
		/// <summary>
		/// Owned native pointer. It is nulled after release so a second Dispose frees nothing
		/// twice; the arrow symbol below follows the same rule.
		/// </summary>
		private unsafe CQpdDuctSize* m_ductSize;
		private unsafe CMcSymbolModel* m_airArrowSymbol;
		/// <summary>
		/// The air terminal owns its duct size and air arrow symbol.
		/// </summary>
		public unsafe CAirTerminalFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, CQpdDuctSize* ductSize, CMcSymbolModel* airArrowSymbol) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol)
		{
			this.m_ductSize = ductSize;
			this.m_airArrowSymbol = airArrowSymbol;
		}
		private void destroy()
		{
			this.releaseNative();
		}
		private unsafe void releaseNative()
		{
			if (this.m_ductSize != null)
			{
				Module1.delete(this.m_ductSize);
				this.m_ductSize = null;
			}
			// The arrow symbol is released through Module1.DestroySymbolModel with flag 1, not Module1.delete as
			// the size is.
			if (this.m_airArrowSymbol != null)
			{
				CMcSymbolModel* airArrowSymbol = this.m_airArrowSymbol;
				if (airArrowSymbol != null)
				{
					Module1.DestroySymbolModel(airArrowSymbol, 1u);
				}
				this.m_airArrowSymbol = null;
			}
		}
		public unsafe CQpdDuctSize* ductSize
		{
			get
			{
				return this.m_ductSize;
			}
		}
		public override bool hexDataForAllSizes
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}
		public unsafe CMcSymbolModel* airArrowSymbol
		{
			get
			{
				return this.m_airArrowSymbol;
			}
		}
		/// <summary>
		/// Acts only when the string is exactly empty, so a filled string is kept as is. It passes
		/// the duct connector range 201..259 and three 100.0 values to addMissingRfaParams.
		/// </summary>
		public unsafe override void setRfaParams(CQbase* qb)
		{
			if (this.m_rfaParams == "")
			{
				this.m_rfaParams = this.addMissingRfaParams(qb, this.m_rfaParams, 201, 259, 100.0, 100.0, 100.0);
			}
		}
		public override void setConnectorParams()
		{
			CRevFamilyConnector cRevFamilyConnector = null;
			string suffix = null;
			int suffixNumber;
			// With more than one connector, numbering starts at 1 and names get suffixes 1, 2, 3.
			// A lone connector keeps the suffix "" and uses plain names such as "MC_R" and
			// "concLocR".
			if (this.m_rfaConnectors.Count > 1)
			{
				suffixNumber = 1;
			}
			else
			{
				suffixNumber = 0;
			}
			// This first pass counts duct connectors (type 201..259), so the flow parameter name
			// is known before any connector is set up.
			int ductConnectorCount = 0;
			List<CRevFamilyConnector>.Enumerator enumerator = this.m_rfaConnectors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				CRevFamilyConnector current = enumerator.Current;
				if (current.qmdTypeID >= 201 && current.qmdTypeID <= 259)
				{
					ductConnectorCount++;
				}
			}
			enumerator = this.m_rfaConnectors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				cRevFamilyConnector = enumerator.Current;
				if (suffixNumber == 0)
				{
					suffix = "";
				}
				else
				{
					suffix = Convert.ToString(suffixNumber);
				}
				if (cRevFamilyConnector.qmdTypeID >= 201 && cRevFamilyConnector.qmdTypeID <= 259)
				{
					cRevFamilyConnector.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
					cRevFamilyConnector.mepDiscipline = CMepDiscipline.Duct;
					cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140221), new CRevParamValue(1));
					// The system type and the -1140219 value come from the family's part class, so
					// every duct connector of one terminal gets the same pair. Class 201 gives
					// SupplyAir/1, 207 SupplyAir/2, 202 ReturnAir/2 and 208 ExhaustAir/1; any
					// other class sets neither.
					if (201 == this.m_partClassId)
					{
						cRevFamilyConnector.dSystemType = DuctSystemType.SupplyAir;
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(1));
					}
					else
					{
						if (207 == this.m_partClassId)
						{
							cRevFamilyConnector.dSystemType = DuctSystemType.SupplyAir;
							cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(2));
						}
						else
						{
							if (202 == this.m_partClassId)
							{
								cRevFamilyConnector.dSystemType = DuctSystemType.ReturnAir;
								cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(2));
							}
							else
							{
								if (208 == this.m_partClassId)
								{
									cRevFamilyConnector.dSystemType = DuctSystemType.ExhaustAir;
									cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(1));
								}
							}
						}
					}
					// Searches the raw parameter string for the key plus "="; for the second of
					// three connectors that is "MC_R2=". Family-parameter links for the size are
					// added only when the family is not parametric.
					if (this.m_rfaParams.Contains("MC_R" + suffix + "="))
					{
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1133400), new CRevParamValue(0));
						if (!this.isParametric)
						{
							cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + suffix, ParameterType.HVACDuctSize, (BuiltInParameterGroup)(-5000113), false);
						}
					}
					if (this.m_rfaParams.Contains("MC_B" + suffix + "="))
					{
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1133400), new CRevParamValue(1));
						if (!this.isParametric)
						{
							cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1133403), "MC_B" + suffix, ParameterType.HVACDuctSize, (BuiltInParameterGroup)(-5000113), false);
							cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1133404), "MC_H" + suffix, ParameterType.HVACDuctSize, (BuiltInParameterGroup)(-5000113), false);
						}
					}
					// For example, a single duct connector links its flow to "Flow", while two
					// duct connectors each link to "Flow_Per_Connector".
					if (ductConnectorCount == 1)
					{
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1013405), "Flow", ParameterType.HVACAirflow, (BuiltInParameterGroup)(-5000127), true);
					}
					if (ductConnectorCount > 1)
					{
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1013405), "Flow_Per_Connector", ParameterType.HVACAirflow, (BuiltInParameterGroup)(-5000127), true);
					}
					cRevFamilyConnector.holderParamsAdd("concLocR", "concLocR" + suffix, ParameterType.Length, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concLocTheta", "concLocTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concLocPhi", "concLocPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concDirTheta", "concDirTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concDirPhi", "concDirPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderFamilyName = "XYZconnectorHolder";
					cRevFamilyConnector.holderSymbolName = "XYZconnectorHolder";
				}
				// Advances for every connector, duct or not, so a non-duct connector still uses up
				// a suffix number.
				suffixNumber++;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool skipConnector(int qmdConnectorTypeId)
		{
			bool result;
			if (qmdConnectorTypeId < 201 || qmdConnectorTypeId > 259)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override void setBuiltInFamilyParams()
		{
			CBuiltInParam cBuiltInParam = new CBuiltInParam((BuiltInParameter)(-1114399));
			cBuiltInParam.valueInt = 1;
			this.m_builtInFamilyParams.Add(cBuiltInParam);
		}
		/// <summary>
		/// Both branches release native memory first and call the base Dispose in finally, so the
		/// base is disposed even if a release throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.destroy();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					this.releaseNative();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
