/*
 * Describes a fan product family with a native duct size. init runs the base initialisation and
 * then picks rfaCategory 103 or 220 from the device type. setConnectorParams branches on that
 * category, so init has to run first for the connector setup to follow the device type.
 * setSymbolParameters merges a fan-kind bit into the symbol's magiFlags, and Dispose frees the
 * duct size through releaseNative.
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
	public class CFanFamily : CProductFamily
	{
		private unsafe CQpdDuctSize* m_ductSize;
		/// <summary>
		/// The fan owns its duct size.
		/// </summary>
		public unsafe CFanFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, CQpdDuctSize* ductSize) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol)
		{
			this.m_ductSize = ductSize;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe override bool init(CQbase* qb)
		{
			bool result;
			// When the base init fails, false is returned and the category keeps the value passed
			// to the constructor.
			if (!base.init(qb))
			{
				result = false;
			}
			else
			{
				// This is a substring test: any device type containing "DUCTFAN" gets category
				// 103, and every other type gets 220.
				if (this.m_deviceType.Contains("DUCTFAN"))
				{
					this.m_rfaCategory = 103;
				}
				else
				{
					this.m_rfaCategory = 220;
				}
				result = true;
			}
			return result;
		}
		private void destroy()
		{
			this.releaseNative();
		}
		/// <summary>
		/// Deletes the duct size once and nulls it, so a later Dispose finds nothing to free.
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
		/// Fills only an exactly empty string, using the duct connector range 201..259 and three
		/// 100.0 values; a filled string is kept.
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
				// Connectors outside 201..259 get no duct setup but still advance suffixNumber, so suffixes
				// follow list position rather than the count of duct connectors.
				if (cRevFamilyConnector.qmdTypeID >= 201 && cRevFamilyConnector.qmdTypeID <= 259)
				{
					cRevFamilyConnector.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
					cRevFamilyConnector.mepDiscipline = CMepDiscipline.Duct;
					// Category 103, which init sets for DUCTFAN types, gives Global with -1140219
					// = 0. Category 220 gives ReturnAir with -1140219 = 1 and ties the connector's
					// -1013405 parameter to the family parameter "magi_ducting_qv".
					if (this.m_rfaCategory == 103)
					{
						cRevFamilyConnector.dSystemType = DuctSystemType.Global;
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(0));
					}
					else
					{
						cRevFamilyConnector.dSystemType = DuctSystemType.ReturnAir;
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(1));
						cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1013405), "magi_ducting_qv");
					}
					cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140221), new CRevParamValue(0));
					// Size links follow the suffixed keys present in the parameter string. For
					// example, "MC_B1=" adds the MC_B1 and MC_H1 links, and all such links are
					// skipped for a parametric family.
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
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool setSymbolParameters(FamilySymbol symbol)
		{
			int flags = 0;
			// Whatever getParameter reads into flags is kept and only ORed into, so bits set
			// elsewhere survive and none is cleared.
			StaticUtils.getParameter(symbol, ref flags, "magiFlags");
			// These are exact comparisons, unlike the Contains test in init. A type such as
			// "DUCTFAN_X" gets category 103 there but no ductFan bit here.
			if (this.deviceType.CompareTo("ROOFFAN") == 0)
			{
				flags |= (int)CMagiFlags.roofFan;
			}
			else
			{
				if (this.deviceType.CompareTo("DUCTFAN") == 0)
				{
					flags |= (int)CMagiFlags.ductFan;
				}
			}
			StaticUtils.setParameter(symbol, flags, "magiFlags");
			return true;
		}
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
