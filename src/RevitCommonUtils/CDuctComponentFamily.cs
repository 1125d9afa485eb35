/*
 * Describes a duct component product family that holds a native duct size and a native shape size
 * next to the base CProductFamily data. Every duct connector (type 201..259) is set up the same
 * way, with a Global duct system type. The size parameters each connector links depend on which
 * MC_R and MC_B keys the parameter string contains. setSymbolParameters copies the shape size onto
 * the Revit symbol, and Dispose frees both native pointers through releaseNative.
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
	public class CDuctComponentFamily : CProductFamily
	{
		private unsafe CQpdDuctSize* m_ductSize;
		private unsafe CQpdSize* m_shapeSize;
		/// <summary>
		/// The duct component owns its duct and shape sizes.
		/// </summary>
		public unsafe CDuctComponentFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, CQpdDuctSize* ductSize, CQpdSize* shapeSize) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol)
		{
			this.m_ductSize = ductSize;
			this.m_shapeSize = shapeSize;
		}
		private void destroy()
		{
			this.releaseNative();
		}
		/// <summary>
		/// Deletes each pointer only if it is non-null and then nulls it, so running this from a
		/// second Dispose call frees nothing twice.
		/// </summary>
		private unsafe void releaseNative()
		{
			if (this.m_ductSize != null)
			{
				Module1.delete(this.m_ductSize);
				this.m_ductSize = null;
			}
			if (this.m_shapeSize != null)
			{
				Module1.delete(this.m_shapeSize);
				this.m_shapeSize = null;
			}
		}
		public unsafe CQpdDuctSize* ductSize
		{
			get
			{
				return this.m_ductSize;
			}
		}
		public unsafe CQpdSize* shapeSize
		{
			get
			{
				return this.m_shapeSize;
			}
		}
		public unsafe override int geometryVisibility
		{
			get
			{
				int result;
				// The result is Symbolic only when there is neither a 2D file name (null or empty)
				// nor a 2D symbol. Either one alone is enough to give Plan.
				if (string.IsNullOrEmpty(this.m_twoDFilename) && this.m_mcs2Dsymbol == null)
				{
					result = (int)CProductFamilyGeometryVisibility.Symbolic;
				}
				else
				{
					result = (int)CProductFamilyGeometryVisibility.Plan;
				}
				return result;
			}
		}
		public override void setConnectorParams()
		{
			CRevFamilyConnector cRevFamilyConnector = null;
			string suffix = null;
			int suffixNumber;
			// A single connector gets plain names, while several get 1, 2, 3 by list position.
			// Non-duct connectors also use up a number.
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
					// Unlike the terminal and fan families, the system type here depends on
					// neither part class nor connector type. -1140219 and -1140221 are both set to
					// 0.
					cRevFamilyConnector.dSystemType = DuctSystemType.Global;
					cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue(0));
					cRevFamilyConnector.connectorParamsAdd((BuiltInParameter)(-1140221), new CRevParamValue(0));
					// For a two-connector family the second connector checks "MC_R2=" and
					// "MC_B2=". MC_B brings both the MC_B and MC_H links, MC_R only its own, and
					// no link is added for a parametric family.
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
			CBuiltInParam cBuiltInParam = new CBuiltInParam((BuiltInParameter)(-1114206));
			// Part classes 203 and 204 store 23 in built-in parameter -1114206; every other class
			// stores 4.
			if (this.m_partClassId == 203 || this.m_partClassId == 204)
			{
				cBuiltInParam.valueInt = 23;
			}
			else
			{
				cBuiltInParam.valueInt = 4;
			}
			this.m_builtInFamilyParams.Add(cBuiltInParam);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe override bool setSymbolParameters(FamilySymbol symbol)
		{
			// Reads three floats at byte offsets 0, 4 and 8 of the shape size and divides each by
			// 304.8, so a stored 500 becomes about 1.641. With no shape size nothing is written,
			// and the method returns true either way.
			if (this.shapeSize != null)
			{
				StaticUtils.setParameter(symbol, *(float*)this.shapeSize / 304.8, "magi_length");
				StaticUtils.setParameter(symbol, *(float*)((byte*)this.shapeSize + 4) / 304.8, "magi_width");
				StaticUtils.setParameter(symbol, *(float*)((byte*)this.shapeSize + 8) / 304.8, "magi_height");
			}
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
