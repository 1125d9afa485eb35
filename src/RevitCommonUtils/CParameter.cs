using System;
using System.Windows;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.RevitCommonUtils
{
    // Проектный параметр семейства
    public class CParameter
    {
        /// <summary>
        /// Copies every field. m_definition and m_elemId are copied by reference, so the copy
        /// shares them with the source.
        /// </summary>
        public CParameter(CParameter param)
        {
            m_name = param.m_name;
            m_group = param.m_group;
            m_type = param.m_type;
            m_isTypeParam = param.m_isTypeParam;
            // Внутренний идентификатор параметра-ссылки на параметр проекта
            m_elemId = param.elementId;
            m_valueInt = param.valueInt;
            m_valueDouble = param.valueDouble;
            m_valueStr = param.valueStr;
            m_formula = param.formula;
            m_definition = param.definition;
        }

        /// <summary>
        /// m_formula is left null here. The definition always starts as a fresh, empty
        /// CParameterDefinition.
        /// </summary>
        public CParameter(string name, ParameterType t, bool isTypeParam)
        {
            m_name = name;
            m_group = BuiltInParameterGroup.INVALID;
            m_type = t;
            m_isTypeParam = isTypeParam;
            // Внутренний идентификатор параметра-ссылки на параметр проекта
            m_elemId = null;
            m_valueInt = 0;
            m_valueDouble = 0;
            m_valueStr = "";

            m_definition = new CParameterDefinition();
        }

        /// <summary>
        /// Same as the three-argument constructor with isTypeParam false, so the parameter starts
        /// as an instance parameter.
        /// </summary>
        public CParameter(string name, ParameterType t)
        {
            m_name = name;
            m_group = BuiltInParameterGroup.INVALID;
            m_type = t;
            // Внутренний идентификатор параметра-ссылки на параметр проекта
            m_elemId = null;
            m_valueInt = 0;
            m_valueDouble = 0;
            m_valueStr = "";
            m_isTypeParam = false;

            m_definition = new CParameterDefinition();
        }

        /// <summary>
        /// The type starts as ParameterType.Invalid, so op_Equality returns false against any
        /// parameter until a type is set.
        /// </summary>
        public CParameter()
        {
            m_name = "";
            m_group = BuiltInParameterGroup.INVALID;
            m_type = ParameterType.Invalid;
            // Внутренний идентификатор параметра-ссылки на параметр проекта
            m_elemId = null;
            m_valueInt = 0;
            m_valueDouble = 0;
            m_valueStr = "";
            m_isTypeParam = false;

            m_definition = new CParameterDefinition();
        }

        //==================================================================
        // Attributes
        //==================================================================

        // Наименование параметра. Как правило, может быть изменено пользователем.
        public string name { get { return m_name; } set { m_name = value; } }
        public ParameterType type { get { return m_type; } set { m_type = value; } }
        public BuiltInParameterGroup group { get { return m_group; } set { m_group = value; } }
        // Внутренний идентификатор параметра-ссылки на параметр проекта
        public ElementId elementId { get { return m_elemId; } set { m_elemId = value; } }
        public string valueStr { get { return m_valueStr; } set { m_valueStr = value; } }
        public int valueInt { get { return m_valueInt; } set { m_valueInt = value; } }
        public double valueDouble { get { return m_valueDouble; } set { m_valueDouble = value; } }
        // Примечание 1: Свойство isTypeParam хранит информацию, взятую из файла семейства (после закрытия документа информация не будет сохранена!)
        // Примечание 2: Единственное место, где можно получить значение флажка "Тип" (параметр экземпляра или типоразмера) - это файл семейства.
        // Запросом API получить это значение нельзя и приходится его запоминать при загрузке списка параметров из файла семейства. (Flex/LookupTable)
        public bool isTypeParam { get { return m_isTypeParam; } set { m_isTypeParam = value; } }
        /// <summary>
        /// This is the inverse view of m_isTypeParam rather than a separate field, so setting
        /// either property changes both.
        /// </summary>
        public bool isInstanceParam { get { return !m_isTypeParam; } set { m_isTypeParam = !value ; } }
        public string formula { get { return m_formula; } set { m_formula = value; } }
        public CParameterDefinition definition { get { return m_definition; } set { m_definition = value; } }
        //==================================================================
        // Members
        //==================================================================

        public bool op_Equality(CParameter param)
        {
            // Parameters of different types are never equal, even if their stored values match.
            if (m_type != param.type)
                return false;
            switch (m_type)
            {
                case ParameterType.Text:
                    // This throws if this parameter's m_valueStr is null, which the valueStr
                    // setter allows.
                    if (m_valueStr.Equals(param.valueStr) == true)
                        return true;
                    break;

                case ParameterType.Integer:
                    if (m_valueInt == param.valueInt)
                        return true;
                    break;

                case ParameterType.Number:
                    // This is an exact double comparison, so values that differ only by rounding,
                    // such as 0.1+0.2 and 0.3, are unequal.
                    if (m_valueDouble == param.valueDouble)
                        return true;
                    break;
            }
            // Any type other than Text, Integer or Number always compares unequal, even with
            // itself.
            return false;
        }

        public override string ToString()
        {
            return m_name;
        }

        /// <summary>
        /// This overwrites the instance/type flag, formula, element id and all three default values
        /// from the binding. The name, group, type and definition are kept.
        /// </summary>
        public virtual void applyBindingProperties(CParameterBinding binding)
        {
            isInstanceParam = binding.isInstance;
            formula = binding.formula;
            elementId = binding.defaultValueElementId;
            valueStr = binding.defaultValueStr;
            valueInt = binding.defaultValueInt;
            valueDouble = binding.defaultValueDouble;
        }

        //==================================================================
        // Fields
        //==================================================================
        protected string m_name;
        protected BuiltInParameterGroup m_group;
        protected ParameterType m_type;
        protected bool m_isTypeParam;
        protected ElementId m_elemId;
        protected int m_valueInt;
        protected double m_valueDouble;
        protected string m_valueStr;
        protected string m_formula;
        protected CParameterDefinition m_definition;
    }
}
