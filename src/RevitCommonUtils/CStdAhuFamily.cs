/*
 * Describes a standard air handling unit product family with a native duct size. Unlike the other
 * families, each duct connector's system type comes from its own connector type ID rather than
 * from the part class or category. This lets one unit carry supply, return and exhaust connectors.
 * addFamilyParams adds four airflow and pressure family parameters, and setSymbolParameters adds a
 * device-type bit to magiFlags. Dispose frees the duct size through releaseNative.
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
	public class CStdAhuFamily : CProductFamily
	{
		private unsafe CQpdDuctSize* m_ductSize;
		/// <summary>
		/// The air handling unit owns its duct size.
		/// </summary>
		public unsafe CStdAhuFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, CQpdDuctSize* ductSize) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol)
		{
			this.m_ductSize = ductSize;
		}
		private void destroy()
		{
			this.releaseNative();
		}
		/// <summary>
		/// Deletes the duct size only when it is present and then nulls it, so repeated disposal
		/// frees it once.
		/// </summary>
		private unsafe void releaseNative()
		{
			if (this.m_ductSize != null)
			{
				Module1.delete(this.m_ductSize);
				this.m_ductSize = null;
			}
		}
		public unsafe CQpdDuctSize* ductSize
		{
			get
			{
				return this.m_ductSize;
			}
		}
		/// <summary>
		/// Fills the string only when it is exactly empty. The 201..259 range passed here is
		/// narrower than the 200..299 range skipConnector keeps.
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
			// More than one connector starts the suffixes at 1. Suffixes follow list position, so
			// a non-duct connector still consumes a number.
			if (this.m_rfaConnectors.Count > 1)
			{
				suffixNumber = 1;
			}
			else
			{
				suffixNumber = 0;
			}
			List<CRevFamilyConnector>.Enumerator enumerator = this.m_rfaConnectors.GetEnumerator();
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
					// Mapping by connector type: 201 gives ReturnAir/1, 202 SupplyAir/2, 221..229
					// SupplyAir/2, 231..239 SupplyAir/1, 241..249 ReturnAir/1 and 251..259
					// ExhaustAir/2, since the outer test caps it at 259. Types 203..220, 230, 240
					// and 250 get neither a system type nor a -1140219 value.
					if (cRevFamilyConnector.qmdTypeID == 201)
					{
						cRevFamilyConnector.dSystemType = DuctSystemType.ReturnAir;
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(1));
					}
					else
					{
						if (cRevFamilyConnector.qmdTypeID == 202)
						{
							cRevFamilyConnector.dSystemType = DuctSystemType.SupplyAir;
							cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(2));
						}
						else
						{
							if (cRevFamilyConnector.qmdTypeID > 220 && cRevFamilyConnector.qmdTypeID < 230)
							{
								cRevFamilyConnector.dSystemType = DuctSystemType.SupplyAir;
								cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(2));
							}
							else
							{
								if (cRevFamilyConnector.qmdTypeID > 230 && cRevFamilyConnector.qmdTypeID < 240)
								{
									cRevFamilyConnector.dSystemType = DuctSystemType.SupplyAir;
									cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(1));
								}
								else
								{
									if (cRevFamilyConnector.qmdTypeID > 240 && cRevFamilyConnector.qmdTypeID < 250)
									{
										cRevFamilyConnector.dSystemType = DuctSystemType.ReturnAir;
										cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(1));
									}
									else
									{
										if (cRevFamilyConnector.qmdTypeID > 250 && cRevFamilyConnector.qmdTypeID < 260)
										{
											cRevFamilyConnector.dSystemType = DuctSystemType.ExhaustAir;
											cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(2));
										}
									}
								}
							}
						}
					}
					// For the connector with suffix 3 this checks "MC_R3=" and "MC_B3=". The
					// family-parameter links are added only for a non-parametric family.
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
					// Every duct connector gets -1140221 = 0, added here after the size
					// parameters.
					cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140221), new CRevParamValue(0));
					cRevFamilyConnector.holderParamsAdd("concLocR", "concLocR" + suffix, ParameterType.Length, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concLocTheta", "concLocTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concLocPhi", "concLocPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concDirTheta", "concDirTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderParamsAdd("concDirPhi", "concDirPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
					cRevFamilyConnector.holderFamilyName = "XYZconnectorHolder";
					cRevFamilyConnector.holderSymbolName = "XYZconnectorHolder";
				}
				suffixNumber++;
			}
		}
		public unsafe override void addFamilyParams(CQbase* qb)
		{
			// Adds four parameters, supply and exhaust flow plus supply and exhaust pressure, all
			// in group -5000127 with a starting value of 0.0. Each call appends all four again to
			// m_familyParams.
			CFamilyParameter flowSupply = new CFamilyParameter("fan_flow_supply", ParameterType.HVACAirflow, false);
			flowSupply.group = (BuiltInParameterGroup)(-5000127);
			flowSupply.valueDouble = 0.0;
			this.m_familyParams.Add(flowSupply);
			CFamilyParameter flowExhaust = new CFamilyParameter("fan_flow_exhaust", ParameterType.HVACAirflow, false);
			flowExhaust.group = (BuiltInParameterGroup)(-5000127);
			flowExhaust.valueDouble = 0.0;
			this.m_familyParams.Add(flowExhaust);
			CFamilyParameter pressureSupply = new CFamilyParameter("fan_pressure_supply", ParameterType.HVACPressure, false);
			pressureSupply.group = (BuiltInParameterGroup)(-5000127);
			pressureSupply.valueDouble = 0.0;
			this.m_familyParams.Add(pressureSupply);
			CFamilyParameter pressureExhaust = new CFamilyParameter("fan_pressure_exhaust", ParameterType.HVACPressure, false);
			pressureExhaust.group = (BuiltInParameterGroup)(-5000127);
			pressureExhaust.valueDouble = 0.0;
			this.m_familyParams.Add(pressureExhaust);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool skipConnector(int qmdConnectorTypeId)
		{
			bool result;
			// Keeps types 200..299, which is wider than the 201..259 handled in
			// setConnectorParams. A connector of type 200 or 260..299 is kept but gets no duct
			// setup there.
			if (qmdConnectorTypeId < 200 || qmdConnectorTypeId > 299)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool setSymbolParameters(FamilySymbol symbol)
		{
			// Existing bits are kept. At most one of 8, 16, 32 or 64 is ORed in, chosen by an
			// exact device-type match; for example "AHU_SUP" adds 16. Any other device type writes
			// the flags back unchanged.
			int flags = 0;
			StaticUtils.getParameter(symbol, ref flags, "magiFlags");
			if (this.deviceType.CompareTo("AHU_ANY_2") == 0)
			{
				flags |= 8;
			}
			else
			{
				if (this.deviceType.CompareTo("AHU_SUP") == 0)
				{
					flags |= 16;
				}
				else
				{
					if (this.deviceType.CompareTo("AHU_EXH") == 0)
					{
						flags |= 32;
					}
					else
					{
						if (this.deviceType.CompareTo("AHU_SUP_EXH") == 0)
						{
							flags |= 64;
						}
					}
				}
			}
			StaticUtils.setParameter(symbol, flags, "magiFlags");
			return true;
		}
		/// <summary>
		/// Native memory is released before the base Dispose, which runs in finally even if
		/// releasing throws.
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
