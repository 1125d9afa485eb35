/*
 * Wraps one BuiltInParameter value as a CParameter. The base is built with an empty name and
 * ParameterType.Invalid, so the enum is the only identity this object carries, and builtInParamDef
 * reads it back. Disposal runs an empty release step and suppresses finalization.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using System;

namespace Welvidor.RevitCommonUtils
{
    public class CBuiltInParam : CParameter, IDisposable
    {
        BuiltInParameter m_builtInParamDef;

        public CBuiltInParam(BuiltInParameter builtInParamDef) : base("", ParameterType.Invalid) 
        {
            m_builtInParamDef = builtInParamDef;
        }   //  ~CBuiltInParam()

        private void ReleaseResources()
        {
        }

        public BuiltInParameter builtInParamDef
        {
            get
            {
                return m_builtInParamDef;
            }
        }   //  ~builtInParamDef()

        /// <summary>
        /// With disposing false nothing is released; the public Dispose is the caller shown, and it
        /// passes true.
        /// </summary>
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
    }   //  EOF ~CBuiltInParam()
}   //  EOF namespace CommonUtils
