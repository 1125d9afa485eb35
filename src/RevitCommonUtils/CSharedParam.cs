/*
 * Describes one named parameter and where it belongs in the parameter grouping used by the Revit
 * API. The constructor that takes a name calls initParam, which looks the name up in a fixed
 * table. That sets the inherited group and type-or-instance flag, and the result records whether
 * the name was known. paramByDefinition searches the bindings of the inherited definition, by part
 * class id or by BuiltInCategory. On the first match it returns a copy of this object with that
 * binding's properties applied, so the original keeps its own values. Disposal follows the
 * standard pattern through Dispose() and Dispose(bool).
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Adds a boxed guid, a visibility flag, a group string, a project flag and an init status to
    /// CParameter; initParam writes the inherited m_group and m_isTypeParam, and the name
    /// constructor writes the inherited m_name.
    /// </summary>
    public class CSharedParam : CParameter, IDisposable
    {
        /// <summary>
        /// Held as ValueType so it can be null. The name and default constructors set it to null
        /// and the copy constructor copies it; the guid getter is the only reader shown.
        /// </summary>
        private ValueType       m_guid;
        /// <summary>
        /// Starts as true in the name and default constructors and is copied as is by the copy
        /// constructor.
        /// </summary>
        private bool            m_isVisible;
        /// <summary>
        /// Starts as an empty string rather than null, so readers need no null check unless a
        /// caller stores null through the setter.
        /// </summary>
        private string          m_sharedParamGroup;
        /// <summary>
        /// Starts as true; applyBindingProperties replaces it with the value from the binding it is
        /// given.
        /// </summary>
        private bool            m_isProject;
        /// <summary>
        /// True only when the name constructor ran and initParam found the name. The default and
        /// copy constructors never assign it, so it keeps its default of false there.
        /// </summary>
        private bool            m_initStatus;

        ///<summary>
        ///Initializes a new instance of the <see cref="CSharedParam"/> class according to parameter "param"
        ///<param> CSharedParam param: C# shared parameter
        ///</summary>
        public CSharedParam(CSharedParam param)
          : base(param)
        {
            // Copies the four fields declared in this class, while base(param) handles the
            // inherited state. m_initStatus is not among them, so every copy, including those
            // paramByDefinition returns, reports initStatus as false.
            m_guid = param.m_guid;
            m_isVisible = param.m_isVisible;
            m_sharedParamGroup = param.m_sharedParamGroup;
            m_isProject = param.m_isProject;
        }

        ///<summary>Initializes a new instance of the <see cref="CSharedParam"/> class
        ///<param> string paramName</param>
        ///</summary>
        public CSharedParam(string paramName)
          : base(paramName, ParameterType.Invalid)
        {
            // Assigned before initParam runs, because initParam decides everything from m_name
            // alone.
            m_name = paramName;
            m_guid = null;
            m_isVisible = true;
            m_sharedParamGroup = "";
            m_isProject = true;
            // Runs after the defaults above are set. initParam writes m_group and m_isTypeParam
            // only for a known name, so an unknown name keeps whatever the base constructor left
            // there and stores false here.
            m_initStatus = initParam();
        }

        ///<summary>Initializes a new instance of the <see cref="CSharedParam"/> class
        ///</summary>
        public CSharedParam()
        {
            // Uses the parameterless base constructor and never calls initParam. The name, group
            // and type flag stay as the base sets them, and initStatus stays false.
            m_guid = null;
            m_isVisible = true;
            m_sharedParamGroup = "";
            m_isProject = true;
        }

        /// <summary>
        /// Cleanup hook for managed resources owned by this class. Dispose(bool) calls it only when
        /// disposing is true.
        /// </summary>
        private void releaseManagedResources()
        {
        }

        /// <summary>
        /// Read-only. Callers get the boxed value and must test it for null before unboxing it.
        /// </summary>
        public ValueType guid
        {
            get { return m_guid; }
        }

        public bool isVisible
        {
            // MarshalAs U1 makes this bool marshal as a single byte when the member is reached
            // through interop; managed callers see an ordinary bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isVisible; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isVisible = value; }
        }

        public string sharedParamGroup
        {
            // Returns the stored string as is, an empty string unless a caller set something else.
            get { return m_sharedParamGroup; }
            set { m_sharedParamGroup = value; }
        }

        public bool isProject
        {
            // Same one-byte bool marshalling as isVisible. The value can be set directly or taken
            // from a binding through applyBindingProperties.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isProject; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isProject = value; }
        }

        public bool initStatus
        {
            // Read-only, because only the name constructor sets the field behind it.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_initStatus; }
        }

        /// <summary>
        /// Walks the partClassBinding collection of the inherited definition in order and stops at
        /// the first binding whose partClassId equals the argument, so with duplicate ids only the
        /// first one counts. For example, bindings with ids 3, 7 and 7 and an argument of 7 give a
        /// copy carrying the first 7 binding's properties. An empty collection or no match returns
        /// null, so callers must check the result.
        /// </summary>
        public CSharedParam paramByDefinition(int partClassId)
        {
            CSharedParam      result = null;

            foreach (CPartClassBinding pcb in this.definition.partClassBinding)
            {
                if (pcb.partClassId == partClassId)
                {
                    // Works on a copy so that applying the binding leaves this instance unchanged.
                    result = new CSharedParam(this);
                    // This is a virtual call, so the override in this class runs and also takes
                    // isProject from the binding.
                    result.applyBindingProperties(pcb);
                    return result;
                }
            }
            // Reached only when no binding id matched.
            return null;
        }

        /// <summary>
        /// Same search as the part-class overload, but over categoryBinding, comparing
        /// BuiltInCategory values. The first equal category wins, and null comes back when none is
        /// equal.
        /// </summary>
        public CSharedParam paramByDefinition(BuiltInCategory category)
        {
            CSharedParam     result = null;

            foreach (CCategoryBinding cb in this.definition.categoryBinding)
            {
                // An enum equality test, so only the exact category matches, not a related or
                // parent category.
                if (cb.category == category)
                {
                    result = new CSharedParam(this);
                    result.applyBindingProperties(cb);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Lets the base class apply its share of the binding first, then sets isProject from the
        /// binding. This replaces the default true or the value copied from the source parameter.
        /// </summary>
        public override void applyBindingProperties(CParameterBinding binding)
        {
            base.applyBindingProperties(binding);
            this.isProject = binding.isProject;
        }

        /// <summary>
        /// Maps m_name to a BuiltInParameterGroup and to m_isTypeParam, which is true for a type
        /// parameter and false for an instance parameter. It returns true on the first matching
        /// test and false when none matches. Tests run top to bottom and each branch returns at
        /// once, so a later test never overrides an earlier match. Most tests are exact,
        /// case-sensitive equality checks; five use Contains and match the text anywhere in the
        /// name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool initParam()
        {
            // This name, the next three, and magiParamsCreated further down are the only entries
            // placed in BuiltInParameterGroup.INVALID, and all five are instance parameters.
            if (m_name == "magiDataSet")
            {
                m_group = BuiltInParameterGroup.INVALID;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiVersionCreated")
            {
                m_group = BuiltInParameterGroup.INVALID;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiVersionSaved")
            {
                m_group = BuiltInParameterGroup.INVALID;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiTemporaryElementId")
            {
                m_group = BuiltInParameterGroup.INVALID;
                m_isTypeParam = false;
                return true;
            }

            // From here, the mechanical entries use PG_MECHANICAL, and the type flag is set name
            // by name rather than by any pattern.
            if (m_name == "magiSystemCode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiSystemName")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            // magiProductCode is a type parameter, while magiProductCode_instance below is an
            // instance parameter. Exact comparison keeps them apart, since neither name equals the
            // other.
            if (m_name == "magiProductCode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiProductCode_instance")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiProductId")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiInsulationCode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiUserCode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiNationalCode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiQPD")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            // magiPv-1 through magiPv-5 all get the same settings. Each needs its own test because
            // matching is exact; a name such as magiPv-6 falls through.
            if (m_name == "magiPv-1")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiPv-2")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiPv-3")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiPv-4")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiPv-5")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            // A geometry entry that stays per instance, unlike magi_length, magi_height and
            // magi_width later, which are type parameters in the same group.
            if (m_name == "magiSizeLocked")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi2DFilename")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            // magiIPClass and magiEXEClass are electrical type parameters; most other
            // PG_ELECTRICAL entries below are instance parameters.
            if (m_name == "magiIPClass")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiEXEClass")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = true;
                return true;
            }

            // This exact test comes before the Contains tests. magi_piping_pTot does not contain
            // magi_piping_dpTot, so the two never collide.
            if (m_name == "magi_piping_pTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // The first Contains test. A name such as magi_piping_qv_hot, which no earlier test
            // equals, matches here and becomes a PG_MECHANICAL_FLOW instance parameter. A null
            // m_name fails every equality test above and throws NullReferenceException at this
            // call.
            if (m_name.Contains("magi_piping_qv"))
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name.Contains("magi_piping_kv"))
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name.Contains("magi_piping_power"))
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // Also a Contains test. For example, magi_piping_dpTot_2 matches here, while
            // magi_piping_pTot was already taken by the exact test above.
            if (m_name.Contains("magi_piping_dpTot"))
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // Names with the MC_ prefix and a slash are compared exactly like the rest; the slash
            // has no special meaning in the comparison.
            if (m_name == "MC_piping_dp/m")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_piping_velocity")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // The piping and ducting connection sizes go into PG_MECHANICAL, while the other
            // piping and ducting values go into the flow or airflow groups.
            if (m_name == "magi_piping_ConnectionSize1")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_piping_ConnectionSize2")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            // The ducting entries use PG_MECHANICAL_AIRFLOW where the piping entries use
            // PG_MECHANICAL_FLOW. All of them are instance parameters.
            if (m_name == "magi_ducting_dpTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_ducting_dp/m")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_pTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_qv")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_velocity")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_ConnectionSize1")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_ConnectionSize2")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            // This entry has no prefix, so any parameter named exactly Power is treated as known
            // and placed in PG_MECHANICAL_FLOW.
            if (m_name == "Power")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_velocity")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_dpTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_water_dp/m")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_pTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // The hot and cold variants are separate exact names, so magi_water_pTot above does
            // not match them and each needs its own test.
            if (m_name == "magi_water_pTot_cold")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_pTot_hot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qvdim")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qvreal_hot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qvreal_cold")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qvtot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qvmax")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qv_firesum")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_qv_constsum")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // A geometry type parameter, shared by all instances of a type.
            if (m_name == "magi_length")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = true;
                return true;
            }
            // The last of the five INVALID-group entries, an instance parameter like the four at
            // the top.
            if (m_name == "magiParamsCreated")
            {
                m_group = BuiltInParameterGroup.INVALID;
                m_isTypeParam = false;
                return true;
            }

            // Another Contains test. For example, magi_adjustmentValue2 matches and becomes a flow
            // instance parameter. A name equal to an earlier entry never gets here, because that
            // branch has already returned.
            if (m_name.Contains("magi_adjustmentValue"))
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_node_number")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_sprinkler_qv")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_required_pTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_area_of_coverage")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_cooling_qv")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_cooling_pTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_cooling_dpTot")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_cooling_power")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_piping_given_dp")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // The electrical load, voltage, pole, cos phi and active power entries below are all
            // PG_ELECTRICAL instance parameters.
            if (m_name == "magiELoadClassification")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_LpA")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiVoltage")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiLoad")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiNumberOfPoles")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiCosPhi")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magiActivePower")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            // magiFlags and magiXML are the only entries placed in PG_ADSK_MODEL_PROPERTIES, and
            // both are type parameters.
            if (m_name == "magiFlags")
            {
                m_group = BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magiXML")
            {
                m_group = BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES;
                m_isTypeParam = true;
                return true;
            }

            // The _type suffix marks the type-level variant; the plain name in the next test is
            // the instance-level one.
            if (m_name == "magi_installationcode_type")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_installationcode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_heatingCapacity")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_height")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_width")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = true;
                return true;
            }

            // All eight elevation entries, in both plain and _abs forms, are PG_DATA instance
            // parameters.
            if (m_name == "MC_connection_elevation_abs")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_connection_elevation")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_installation_elevation_abs")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_installation_elevation")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_bottom_elevation_abs")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_bottom_elevation")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_top_elevation")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_top_elevation_abs")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_water_pst")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ov1")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ov2")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ov3")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ov4")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_ducting_pst")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                m_isTypeParam = false;
                return true;
            }

            // From here to magi_defaultSystemCode, most entries are PG_MECHANICAL type parameters;
            // magi_cooling_given_dp is the exception, a flow instance parameter.
            if (m_name == "magi_collarDim")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_symbolId")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_additionalSymbolId")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_default_dx2d")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_default_dy2d")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_cooling_given_dp")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_defaultSystemCode")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            // magi_RI_amount is a type parameter, while the numbered, group and format entries
            // that follow are instance parameters.
            if (m_name == "magi_RI_amount")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_RI_1")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_RI_2")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_RI_3")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_RI_4")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_RI_group")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_RI_format")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_flow_density")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_required_flow_density")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL_FLOW;
                m_isTypeParam = false;
                return true;
            }

            // The only entry placed in PG_FIRE_PROTECTION.
            if (m_name == "magi_response_time")
            {
                m_group = BuiltInParameterGroup.PG_FIRE_PROTECTION;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_edgeAdjustment")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_description_code")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_description_short")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_description_long")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_description_code_instance")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_description_short_instance")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "magi_description_long_instance")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            // One branch accepts four exact names joined by ||. Any one of them becomes a
            // PG_MECHANICAL type parameter.
            if (m_name == "magiCADSC_TW" || m_name == "magiCADSC_RN" || m_name == "magiCADSC_EN" || m_name == "magiCADSC_LU")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            if (m_name == "magi_material_code")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = true;
                return true;
            }

            // The only entry placed in PG_PREFABRICATION.
            if (m_name == "magiCutLength")
            {
                m_group = BuiltInParameterGroup.PG_PREFABRICATION;
                m_isTypeParam = true;
                return true;
            }

            // The circuit and panel entries that follow mix PG_MECHANICAL, PG_DATA and
            // PG_ELECTRICAL, all as instance parameters, so each group has to be read from its own
            // branch.
            if (m_name == "MC_Circuit_number")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Page_number")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_number_of_pages")
            {
                m_group = BuiltInParameterGroup.PG_DATA;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Panel_code")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Supply_cable_length")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Circuit_type")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Overload")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Fault_current")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Description1")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Description2")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Description3")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Schematic_symbol")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Is_horizontal_schema")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Is_cable_route_start_point")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Cable_route_link")
            {
                m_group = BuiltInParameterGroup.PG_MECHANICAL;
                m_isTypeParam = false;
                return true;
            }

            // The cable route weight and size go into PG_GEOMETRY as instance parameters.
            if (m_name == "MC_Cable_route_weight")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = false;
                return true;
            }

            if (m_name == "MC_Cable_route_size")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = false;
                return true;
            }

            // The only entry placed in PG_ELECTRICAL_CIRCUITING.
            if (m_name == "MC_Cables")
            {
                m_group = BuiltInParameterGroup.PG_ELECTRICAL_CIRCUITING;
                m_isTypeParam = false;
                return true;
            }

            // Unlike MC_Cable_route_weight above, this is a type parameter.
            if (m_name == "MC_Cable_weight")
            {
                m_group = BuiltInParameterGroup.PG_GEOMETRY;
                m_isTypeParam = true;
                return true;
            }

            // Reached only when no test matched. m_group and m_isTypeParam are left untouched, and
            // the name constructor stores this false in m_initStatus.
            return false;
        }

        //Clean up any resources being used.
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // disposing is true on the call from Dispose(). A false value, as from a finalizer in
            // a derived class, skips managed cleanup, because other managed objects may already
            // have been finalized by then.
            if (disposing)
            {
                releaseManagedResources();
            }
        }

        /// <summary>
        /// Public entry point of the dispose pattern. It runs cleanup with disposing set to true,
        /// then calls GC.SuppressFinalize so the runtime skips any finalizer for this object; that
        /// matters only for a derived class that declares one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
