/*
 * Extends CParameter with a link to another CFamilyParameter and with lookups that turn this
 * parameter into a per-binding copy. The copy constructor carries the link over, and the other
 * constructors start it as null. paramByDefinition walks the part-class or category bindings of
 * the inherited definition. It returns a fresh copy with the first matching binding's properties
 * applied, or null when nothing matches. Disposal only runs an empty release step.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using System;

namespace Welvidor.RevitCommonUtils
{
    public class CFamilyParameter : CParameter, IDisposable
    {
        CFamilyParameter m_mappingElemParam;

        public CFamilyParameter(CFamilyParameter param) : base(param) 
        {
            // Copies the reference, so the copy and the source point at the same linked parameter
            // object.
            m_mappingElemParam = param.m_mappingElemParam;
        }   //  ~CFamilyParamter()

        public CFamilyParameter(string name, ParameterType t, bool isTypeParam) : base(name, t, isTypeParam) 
        {
            m_mappingElemParam = null;
        }   //  ~CFamilyParamter()

        public CFamilyParameter(string name, ParameterType t) : base(name, t) 
        {
            m_mappingElemParam = null;
        }   //  ~CFamilyParamter()

        public CFamilyParameter() 
        {
            m_mappingElemParam = null;
        }   //  ~CFamilyParamter()

        private void ReleaseResources()
        {
        }

        public CFamilyParameter mappingEelemParam
        {
            get
            {
                return m_mappingElemParam;
            }
            set 
            {
                m_mappingElemParam = value;
            }
        }   //  ~mappingEelemParam()

        /// <summary>
        /// Linear scan in binding order: the first binding whose partClassId equals the argument
        /// wins and later duplicates are ignored. The binding is applied to a new copy, never to
        /// this object, so the receiver keeps its own binding properties.
        /// </summary>
        public CFamilyParameter paramByDefinition(int partClassId)
        {
            CFamilyParameter param = null;
            foreach(CPartClassBinding it in definition.partClassBinding)
            {
                if (it.partClassId == partClassId)
                {
                    param = new CFamilyParameter(this);
                    param.applyBindingProperties(it);
                    return param;
                }
            }
            return null;
        }   //  ~paramByDefinition()

        /// <summary>
        /// Same rules keyed on BuiltInCategory: first match wins, null when no category binding
        /// equals the argument.
        /// </summary>
        public CFamilyParameter paramByDefinition(BuiltInCategory category)
        {
            CFamilyParameter param = null;
            foreach(CCategoryBinding it in definition.categoryBinding)
            {
                if (it.category == category)
                {
                    param = new CFamilyParameter(this);
                    param.applyBindingProperties(it);
                    return param;
                }
            }
            return null;
        }   //  ~paramByDefinition()

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }   //  EOF ~CFamilyParameter()
}   //  EOF  namespace CommonUtils
