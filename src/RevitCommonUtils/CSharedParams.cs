using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;

namespace Welvidor.RevitCommonUtils
{
    public partial class CSharedParams : IDisposable
    {
        Document m_doc;
        Application m_app;
        string m_oldFileName;
        Dictionary<string, ExternalDefinition> m_sharedParameterDefinitions;

        /////////////////////////////////////////////////////////////////////////////
        // CSharedParams
        //
        // Constructor for CSharedParams   
        public CSharedParams(Document doc, Application app, string fileFolder)
        {
            string filePath = null;
            // get documents
            m_doc = doc;
            m_app = app;
            // The current shared parameter file name is saved before it is replaced below, so
            // Dispose can put it back.
            m_oldFileName = m_app.SharedParametersFilename;
            // Check to see if a MagiCAD"s SharedParameter file exists, if not then create one
            filePath = fileFolder;
            // The file is always named magiParameters.txt inside the given folder; the folder
            // string gets a backslash added, so it should not end with one.
            filePath = filePath + "\\magiParameters.txt";
            // An empty file is created only when none exists, so an existing file and its
            // definitions are never overwritten.
            if (File.Exists(filePath) == false)
            {
                FileStream myOutputFile;
                myOutputFile = File.Create((filePath));
                myOutputFile.Close();
            }
            // Assign the file containing the parameters to the application
            m_app.SharedParametersFilename = filePath;
            // Retrieve the shared parameter definitions
            m_sharedParameterDefinitions = sharedParameterDefinitions;
        }   //  ~CSharedParams()

        /// <summary>
        /// The definitions of the shared parameter file by name, first of a name kept. Every group is read,
        /// not only the product's groups that createNewParamBinding searches: the field this fills is read
        /// nowhere. Empty when the file holds nothing or cannot be read.
        /// </summary>
        private Dictionary<string, ExternalDefinition> sharedParameterDefinitions
        {
            get
            {
                Dictionary<string, ExternalDefinition> definitions = new Dictionary<string, ExternalDefinition>();
                DefinitionFile defFile = m_app.OpenSharedParameterFile();
                if (defFile == null)
                {
                    return definitions;
                }
                foreach (DefinitionGroup group in defFile.Groups)
                {
                    foreach (Definition definition in group.Definitions)
                    {
                        ExternalDefinition external = definition as ExternalDefinition;
                        if (external != null && !definitions.ContainsKey(external.Name))
                        {
                            definitions.Add(external.Name, external);
                        }
                    }
                }
                return definitions;
            }
        }   //  sharedParameterDefinitions

        /// <summary>
        /// Called only from Dispose, so callers must dispose this object to get the previous shared
        /// parameter file back.
        /// </summary>
        private void RestoreSharedParametersFilename()
        {
            // An empty saved name is not restored, so the application keeps pointing at
            // magiParameters.txt after disposal in that case.
            if (!m_oldFileName.Equals(""))
            {
                m_app.SharedParametersFilename = m_oldFileName;
            }
        }   //  ~RestoreSharedParametersFilename()

        /////////////////////////////////////////////////////////////////////////////
        // setParameter
        //
        // Method for setting double value for Shared parameter  

        public bool setParameter(Element element, double dvar, string paramName)
        {
            Parameter finalParameter = null;
            // Find on the element a parameter with name passed to function
            finalParameter = element.get_Parameter(paramName);
            // If a parameter with the name passed to us exists, but it is not shared, then we cannot use it to set the height.  
            // Just pretend that we don't see it.
            if (finalParameter != null && finalParameter.IsShared == false)
            {
                // A non-shared parameter with the same name is ignored so the value goes only to a
                // shared parameter; binding then adds the shared one by that name.
                finalParameter = null;
            }
            // No suitable parameter exists in the current category, add it
            if (finalParameter == null)
            {
                // bind parameter to categories
                bool bindingSucceeded = bindParamToCategory((BuiltInCategory)element.Category.Id.IntegerValue, paramName);
                // Binding fails when the category cannot take the parameter or the definition
                // cannot be inserted; nothing is written then.
                if (bindingSucceeded == false)
                {
                    return false;
                }

                // Get finalParameter now
                finalParameter = element.get_Parameter(paramName);
                // The lookup is repeated after binding because the new parameter is visible on the
                // element only once the binding exists.
                if (finalParameter == null)
                {
                    return false;
                }
            }
            // At this point we should have a valid finalParameter that contains the right info
            return finalParameter.Set(dvar);
        }   // setParameter()

        /////////////////////////////////////////////////////////////////////////////
        // setParameter
        //
        // Method for setting integer value for Shared parameter 

        public bool setParameter(Element element, int ivar, string paramName)
        {
            Parameter finalParameter = null;
            // Find on the element a parameter with name passed to function
            finalParameter = element.get_Parameter(paramName);
            // If a parameter with the name passed to us exists, but it is not shared, then we cannot use it to set the height.  
            // Just pretend that we don't see it.
            if (finalParameter != null && finalParameter.IsShared == false)
            {
                finalParameter = null;
            }
            // No suitable parameter exists in the current category, add it
            if (finalParameter == null)
            {
                // bind parameter to categories
                bool bindingSucceeded = bindParamToCategory((BuiltInCategory)element.Category.Id.IntegerValue, paramName);
                if (bindingSucceeded == false)
                {
                    return false;
                }
                // Get finalParameter now
                finalParameter = element.get_Parameter(paramName);
                if (finalParameter == null)
                {
                    return false;
                }
            }
            // At this point we should have a valid finalParameter that contains the right info
            return finalParameter.Set(ivar);
        }   //  setParameter()


        /////////////////////////////////////////////////////////////////////////////
        // setParameter
        //
        // Method for setting string value for Shared parameter 

        public bool setParameter(Element element, string szvar, string paramName)
        {
            Parameter finalParameter = null;
            // Find on the element a parameter with name passed to function
            finalParameter = element.get_Parameter(paramName);
            // If a parameter with the name passed to us exists, but it is not shared, then we cannot use it to set the height.  
            // Just pretend that we don't see it.
            if (finalParameter != null && finalParameter.IsShared == false)
            {
                finalParameter = null;
            }
            // No suitable parameter exists in the current category, add it
            if (finalParameter == null)
            {
                // bind parameter to categories
                bool bindingSucceeded = bindParamToCategory((BuiltInCategory)element.Category.Id.IntegerValue, paramName);
                if (bindingSucceeded == false)
                {
                    return false;
                }
                // Get finalParameter now
                finalParameter = element.get_Parameter(paramName);
                if (finalParameter == null)
                {
                    return false;
                }
            }
            // At this point we should have a valid finalParameter that contains the right info
            return finalParameter.Set(szvar);
        }   //  setParameter()

        /////////////////////////////////////////////////////////////////////////////
        // bindParamToCategory
        //
        // Binds the shared parameter to the given category, re-inserting an
        // existing binding or creating a new one

        public bool bindParamToCategory(BuiltInCategory builtInCategory, string paramName)
        {
            CSharedParam sharedParam = null;
            // get the category
            Category bindCategory = m_doc.Settings.Categories[builtInCategory];
            Definition definition = null;
            using (sharedParam = new CSharedParam(paramName))
            {
                // Use each binding map iterator to examine all the definitions.
                DefinitionBindingMapIterator bindingMapIter = m_doc.ParameterBindings.ForwardIterator();
                bool found = false;
                while (bindingMapIter.MoveNext())
                {
                    definition = bindingMapIter.Key;
                    // Definitions are matched by name only, so the first binding whose name equals
                    // paramName is used, from whatever group or file it came.
                    if (definition.Name.Equals(paramName))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    // If the definition is found, find the binding and check the categories.
                    ElementBinding elemBind = (ElementBinding)m_doc.ParameterBindings[definition];
                    // Returning early here avoids a needless ReInsert when the category is already
                    // part of the binding.
                    if (elemBind.Categories.Contains(bindCategory))
                    {
                        return true;
                    }
                    // Add the new category and re-insert with original group
                    elemBind.Categories.Insert(bindCategory);
                    if (m_doc.ParameterBindings.ReInsert(definition, elemBind, sharedParam.group))
                    {
                        return true;
                    }
                    return false;
                }
                // Definition was not found, so we will have to create a new one.
                CategorySet catSet = m_app.Create.NewCategorySet();
                catSet.Insert(bindCategory);
                if (createNewParamBinding(catSet, sharedParam))
                {
                    return true;
                }
                return false;
            }
        }   //  bindParamToCategory()

        /// <summary>
        /// For a new project one binding is created for all categories in a single insert;
        /// otherwise each category is merged into any existing binding one at a time, stopping at
        /// the first failure.
        /// </summary>
        public bool bindParamToCategories(CategorySet categories, string paramName, bool newProject)
        {
            CSharedParam sharedParam = null;
            if (newProject)
            {
                // separate case as it is faster to first create a definition with categories
                //  if family fails to load, then could be that new project has been selected
                using (sharedParam = new CSharedParam(paramName))
                {
                    if (createNewParamBinding(categories, sharedParam))
                    {
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                foreach (Autodesk.Revit.DB.Category category in categories)
                {
                    if (bindParamToCategory((BuiltInCategory)category.Id.IntegerValue, paramName) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }   //  bindParamToCategories()

        /////////////////////////////////////////////////////////////////////////////
        // createNewParamBinding
        //
        // Note: CSharedParam has String name and bool isTypeParam
        // categories: categories the Definition will apply to
        // sharedParam: contains paramName, isTypeParam flag (type=true, instance=false), and group name
        // Returns false when no definition of that name was bound
        // 
        private bool createNewParamBinding(CategorySet categories, CSharedParam sharedParam)
        {
            Definition pDefinition = null;
            bool bound = false;

            DefinitionFile defFile = null;
            defFile = m_app.OpenSharedParameterFile();
            BindingMap pBindingMap = m_doc.ParameterBindings;
            foreach (DefinitionGroup pGroup in defFile.Groups)
            {
                // Groups from other sources in the same file are skipped even if they hold a
                // definition with the same name.
                if (pGroup.Name.Contains("MagiCAD"))
                {
                    foreach (Definition definition in pGroup.Definitions)
                    {
                        pDefinition = definition;
                        if (pDefinition.Name == sharedParam.name)
                        {
                            if (sharedParam.isTypeParam)
                            {
                                //create Type Parameter
                                TypeBinding typeBinding = m_app.Create.NewTypeBinding(categories);
                                // Insert returns false when the definition is already bound;
                                // existing bindings go through the ReInsert path in
                                // bindParamToCategory instead.
                                if (pBindingMap.Insert(pDefinition, typeBinding, sharedParam.group) == false)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                //create Instance Parameter
                                InstanceBinding instanceBinding = m_app.Create.NewInstanceBinding(categories);
                                if (pBindingMap.Insert(pDefinition, instanceBinding, sharedParam.group) == false)
                                {
                                    return false;
                                }
                            }
                            bound = true;
                        }
                    }
                }
            }
            return bound;
        }   //  createNewParamBinding()

        /// <summary>
        /// Only the managed path restores the file name; there is no finalizer, so an undisposed
        /// instance leaves the application pointing at magiParameters.txt.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                RestoreSharedParametersFilename();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }   //  EOF ~CSharedParams

}   //  EOF namepsace CommonUtils
