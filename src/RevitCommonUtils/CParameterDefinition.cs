/*
 * Holds the in-memory form of one parameter definition and of the ways it is bound to Revit
 * categories or part classes. CParameterDefinition carries descriptive text, validity values and
 * two binding lists. CCategoryBinding and CPartClassBinding share CParameterBinding's project and
 * instance flags, formula and default value. The default value is stored only as a string and
 * converted on each typed read or write. Each Dispose override in a derived class chains back to
 * the base implementation.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.RevitCommonUtils
{
    public class CParameterDefinition : IDisposable
    {
        private string m_description;
        private string m_discipline;
        private string m_firstRelease;
        private string m_updatedRelease;
        private List<CCategoryBinding> m_categoryBinding;
        private List<CPartClassBinding> m_partClassBinding;
        /// <summary>
        /// The constructor leaves this null, so code that reads it must allow for null as well as
        /// for an empty list.
        /// </summary>
        private List<parameterValidity> m_paramValidity;

        /// <summary>
        /// Both binding lists start empty rather than null, so readers can Add to categoryBinding
        /// and partClassBinding at once.
        /// </summary>
        public CParameterDefinition()
        {
            m_description = "";
            m_discipline = "";
            m_firstRelease = "";
            m_updatedRelease = "";
            m_categoryBinding = new List<CCategoryBinding>();
            m_partClassBinding = new List<CPartClassBinding>();
        }

        public string description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        public string discipline
        {
            get { return m_discipline; }
            set { m_discipline = value; }
        }
        public string firstRelease
        {
            get { return m_firstRelease; }
            set { m_firstRelease = value; }
        }
        public string updatedRelease
        {
            get { return m_updatedRelease; }
            set { m_updatedRelease = value; }
        }
        public List<CCategoryBinding> categoryBinding
        {
            get { return m_categoryBinding; }
            set { m_categoryBinding = value; }
        }
        public List<CPartClassBinding> partClassBinding
        {
            get { return m_partClassBinding; }
            set { m_partClassBinding = value; }
        }
        public List<parameterValidity> paramValidity
        {
            get { return m_paramValidity; }
            set { m_paramValidity = value; }
        }
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Holds the settings shared by both binding kinds. The default value lives in one string
    /// field, and the typed properties below are views over it, so setting defaultValueInt and then
    /// reading defaultValueStr gives the decimal text.
    /// </summary>
    public class CParameterBinding : IDisposable
    {
        private bool m_isInstance;
        private bool m_isProject;
        private string m_defaultValue;
        private string m_formula;

        public CParameterBinding()
        {
            m_isInstance = false;
            m_isProject = false;
            m_defaultValue = "";
            m_formula = "";
        }

        public bool isInstance
        {
            get { return m_isInstance; }
            set { m_isInstance = value; }
        }
        public bool isProject
        {
            get { return m_isProject; }
            set { m_isProject = value; }
        }
        public string formula
        {
            get { return m_formula; }
            set { m_formula = value; }
        }
        public string defaultValueStr
        {
            get { return m_defaultValue; }
            set { m_defaultValue = value; }
        }
        /// <summary>
        /// Parses the stored string on every read. Text that is not an integer or does not fit in
        /// Int32 yields -1: "42" gives 42, the initial "" gives -1, and "9999999999" gives -1
        /// through the overflow branch.
        /// </summary>
        public int defaultValueInt
        {
            get 
            {
                int x;
                try
                {
                    x = Convert.ToInt32(m_defaultValue);
                }
                catch (FormatException)
                {
                    x = -1;
                }
                catch (OverflowException)
                {
                    x = -1;
                }
                return x;
            }
            set
            {
                m_defaultValue = value.ToString();
            }
        }
        /// <summary>
        /// Both directions go through StaticUtils, so no separate double is kept and the conversion
        /// rules are those of that helper.
        /// </summary>
        public double defaultValueDouble
        {
            get
            {
                return StaticUtils.StringToDouble(m_defaultValue);
            }
            set
            {
                m_defaultValue = StaticUtils.DoubleToString(value);
            }
        }
        /// <summary>
        /// Parses the string the same way as defaultValueInt, so an empty or unparsable value
        /// becomes an ElementId built from -1; the setter stores value.ToString() for the getter to
        /// parse back.
        /// </summary>
        public Autodesk.Revit.DB.ElementId defaultValueElementId
        {
            get
            {
                int x;
                try
                {
                    x = Convert.ToInt32(m_defaultValue);
                }
                catch (FormatException)
                {
                    x = -1;
                }
                catch (OverflowException)
                {
                    x = -1;
                }
                return new Autodesk.Revit.DB.ElementId(x);
            }
            set
            {
                m_defaultValue = value.ToString();
            }
        }
        /// <summary>
        /// Has nothing of its own to release; derived bindings override it and call back into it,
        /// and Dispose() runs it with true and then suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// A binding to one built-in category; category stays BuiltInCategory.INVALID until a reader or
    /// caller sets it.
    /// </summary>
    public class CCategoryBinding : CParameterBinding
    {
        private Autodesk.Revit.DB.BuiltInCategory m_category;

        public CCategoryBinding() : base()
        {
            try
            {
                m_category = Autodesk.Revit.DB.BuiltInCategory.INVALID;
            }
            catch
            {
                Dispose(true);
            }
        }
        public Autodesk.Revit.DB.BuiltInCategory category
        {
            get { return m_category; }
            set { m_category = value; }
        }
        /// <summary>
        /// Passes the same disposing flag to the base; the finally block makes the base call run
        /// even if cleanup placed in the try block were to throw.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                   base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
    /// <summary>
    /// A binding to a numeric part class id, which is 0 until set; the lookups in
    /// CParameterDefinitions compare this id together with isProject.
    /// </summary>
    public class CPartClassBinding : CParameterBinding
    {
        private int m_partClassId;

        public CPartClassBinding() : base()
        {
            try
            {
                m_partClassId = 0;
            }
            catch
            {
                Dispose(true);
            }
        }
        public int partClassId
        {
            get { return m_partClassId; }
            set { m_partClassId = value; }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
