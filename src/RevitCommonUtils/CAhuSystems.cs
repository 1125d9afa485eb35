/*
 * Sorts the HVAC connectors of mechanical-equipment instances into supply, outdoor, extract and
 * exhaust groups, collects the project's duct systems that can take each group, and attaches the
 * connectors to chosen systems. The constructor sorts the connectors once. readSystems must run
 * before the setSelected...System calls, because those search only the lists it fills. setSystems
 * then pairs this object's connector lists with the selections held by the CAhuSystems passed in,
 * all inside one Revit transaction. Throughout, the four groups are keyed by the integer values of
 * CAhuFamilyCreator.EnSystemType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Welvidor.RevitCommonUtils {
	public class CAhuSystems : IDisposable {
		/// <summary>
		/// Candidate systems per group, filled only by readSystems; they stay empty until it is
		/// called.
		/// </summary>
		private List<MechanicalSystem> m_supplySystems;
		private List<MechanicalSystem> m_outdoorSystems;
		private List<MechanicalSystem> m_extractSystems;
		private List<MechanicalSystem> m_exhaustSystems;
		/// <summary>
		/// Chosen system per group; each stays null until a matching setSelected call finds a
		/// system with that exact name.
		/// </summary>
		private MechanicalSystem m_selectedSupplySystem;
		private MechanicalSystem m_selectedOutdoorSystem;
		private MechanicalSystem m_selectedExtractSystem;
		private MechanicalSystem m_selectedExhaustSystem;
		/// <summary>
		/// Connectors of the given instances, sorted by findConnectors; a connector lands in at
		/// most one of these lists.
		/// </summary>
		private List<Connector> m_supplyConnectors;
		private List<Connector> m_outdoorConnectors;
		private List<Connector> m_extractConnectors;
		private List<Connector> m_exhaustConnectors;
		private Document m_project;
		
		public CAhuSystems(Document project, List<Element> instances) {
			m_supplySystems = new List<MechanicalSystem>();
			m_outdoorSystems = new List<MechanicalSystem>();
			m_extractSystems = new List<MechanicalSystem>();
			m_exhaustSystems = new List<MechanicalSystem>();
			m_selectedSupplySystem = null;
			m_selectedOutdoorSystem = null;
			m_selectedExtractSystem = null;
			m_selectedExhaustSystem = null;
			m_supplyConnectors = new List<Connector>();
			m_outdoorConnectors = new List<Connector>();
			m_extractConnectors = new List<Connector>();
			m_exhaustConnectors = new List<Connector>();
			m_project = project;
			// With a null instance list, every connector list stays empty, so setSystems on this
			// object attaches nothing and returns true.
			if (instances != null) {
				findConnectors(instances);
			}
		}
		
		public void readSystems() {
			readSystemsByTypeId((int)CAhuFamilyCreator.EnSystemType.enSUPPLY, m_supplySystems);
			readSystemsByTypeId((int)CAhuFamilyCreator.EnSystemType.enOUTDOOR, m_outdoorSystems);
			readSystemsByTypeId((int)CAhuFamilyCreator.EnSystemType.enEXTRACT, m_extractSystems);
			readSystemsByTypeId((int)CAhuFamilyCreator.EnSystemType.enEXHAUST, m_exhaustSystems);
		}
		
		public bool setSystems(CAhuSystems systems) {
			try {
				// All four groups are attached in one transaction. Any early return leaves the
				// block without Commit, so none of the partial attachments is committed.
				using (Transaction transaction = new Transaction(m_project, "Set systems")) {
					transaction.Start();
					foreach(Connector connector in m_supplyConnectors) {
						// Connectors come from this object, but the target system comes from the
						// argument, which may be a different CAhuSystems used to read and select
						// systems.
						if (!setBaseEquipment(connector, systems.selectedSupplySystem)) {
							return false;
						}
					}
					foreach(Connector connector in m_outdoorConnectors) {
						if (!setBaseEquipment(connector, systems.selectedOutdoorSystem)) {
							return false;
						}
					}
					foreach(Connector connector in m_extractConnectors) {
						if (!setBaseEquipment(connector, systems.selectedExtractSystem)) {
							return false;
						}
					}
					foreach(Connector connector in m_exhaustConnectors) {
						if (!setBaseEquipment(connector, systems.selectedExhaustSystem)) {
							return false;
						}
					}
					transaction.Commit();
				}
			}
			catch(Exception e) {
				// The exception is written to the Revit journal and reported as false instead of
				// being rethrown.
				m_project.Application.WriteJournalComment(
						"\n\r" + nameof(RevitCommonUtils) + " " + nameof(CAhuSystems) + "::" + nameof(setSystems) + " exception:" +
						"\n\r" + e.GetType().Namespace + "::" + e.GetType().Name +
						"\n\r" + e.Message +
						"\n\r" + e.StackTrace
				, true);
				return false;
			}
			return true;
		}
		
		public List<MechanicalSystem> supplySystems {
			get { return m_supplySystems; }
		}
		
		public List<MechanicalSystem> outdoorSystems {
			get { return m_outdoorSystems; }
		}
		
		public List<MechanicalSystem> extractSystems {
			get { return m_extractSystems; }
		}
		
		public List<MechanicalSystem> exhaustSystems {
			get { return m_exhaustSystems; }
		}
		
		public MechanicalSystem selectedSupplySystem {
			get { return m_selectedSupplySystem; }
		}
		
		public MechanicalSystem selectedOutdoorSystem {
			get { return m_selectedOutdoorSystem; }
		}
		
		public MechanicalSystem selectedExtractSystem {
			get { return m_selectedExtractSystem; }
		}
		
		public MechanicalSystem selectedExhaustSystem {
			get { return m_selectedExhaustSystem; }
		}
		
		public void setSelectedSupplySystem(String systemName) {
			m_selectedSupplySystem = getSystemByName((int)(CAhuFamilyCreator.EnSystemType.enSUPPLY), systemName);
		}
		
		public void setSelectedOutdoorSystem(String systemName) {
			m_selectedOutdoorSystem = getSystemByName((int)CAhuFamilyCreator.EnSystemType.enOUTDOOR, systemName);
		}
		
		public void setSelectedExtractSystem(String systemName) {
			m_selectedExtractSystem = getSystemByName((int)CAhuFamilyCreator.EnSystemType.enEXTRACT, systemName);
		}
		
		public void setSelectedExhaustSystem(String systemName) {
			m_selectedExhaustSystem = getSystemByName((int)CAhuFamilyCreator.EnSystemType.enEXHAUST, systemName);
		}
		
		public List<Connector> supplyConnectors {
			get { return m_supplyConnectors; }
		}
		
		public List<Connector> outdoorConnectors {
			get { return m_outdoorConnectors; }
		}
		
		public List<Connector> extractConnectors {
			get { return m_extractConnectors; }
		}
		
		public List<Connector> exhaustConnectors {
			get { return m_exhaustConnectors; }
		}
		
		/// <summary>
		/// Returns false only on a classification mismatch. A null system is a no-op that counts as
		/// success, so a group with nothing selected does not make setSystems fail.
		/// </summary>
		public bool setBaseEquipment(Connector connector, MechanicalSystem system) {
			if (system != null) {
				MechanicalSystemType systemType = (MechanicalSystemType)m_project.GetElement(system.GetTypeId());
				// The system type's classification and the connector's duct system type are
				// compared as raw integers, so this relies on the two enums sharing numeric
				// values.
				if ((int)systemType.SystemClassification != (int)connector.DuctSystemType) {
					return false;
				}
				// The first connector attached becomes the system's base equipment; any later one,
				// for example a second supply connector, is added as an ordinary member instead.
				if (system.BaseEquipmentConnector == null) {
					system.BaseEquipmentConnector = connector;
				}
				else {
					ConnectorSet cs = new ConnectorSet();
					cs.Insert(connector);
					system.Add(cs);
				}
			}
			return true;
		}
		
		//---------------------
		//PRIVATE FUNCTIONS
		//---------------------
		
		private void findConnectors(List<Element> instances) {
			foreach (Element e in instances) {
				// Non-equipment elements are skipped; the rest are cast to FamilyInstance, so a
				// mechanical-equipment element of another class would throw here.
				if (e.Category.Id.IntegerValue != (int)BuiltInCategory.OST_MechanicalEquipment) {
					continue;
				}
				FamilyInstance fi = (FamilyInstance)e;
				foreach (Connector c in fi.MEPModel.ConnectorManager.Connectors) {
					if (c.Domain != Domain.DomainHvac) {
						continue;
					}
					String soundData = "";
					double airFlow = 0;
					double pressureRise = 0;
					int systemId = 0;
					// Connectors carrying family data are grouped by their stored system id, and
					// ids outside the four groups are dropped. Connectors without that data fall
					// back to duct system type and flow direction.
					if (CAhuFamilyCreator.getConnectorData(c, ref soundData, ref airFlow, ref pressureRise, ref systemId)) {
						if (systemId == (int)CAhuFamilyCreator.EnSystemType.enSUPPLY) {
							m_supplyConnectors.Add(c);
						}
						else if (systemId == (int)CAhuFamilyCreator.EnSystemType.enOUTDOOR) {
							m_outdoorConnectors.Add(c);
						}
						else if (systemId == (int)CAhuFamilyCreator.EnSystemType.enEXTRACT) {
							m_extractConnectors.Add(c);
						}
						else if (systemId == (int)CAhuFamilyCreator.EnSystemType.enEXHAUST) {
							m_exhaustConnectors.Add(c);
						}
					}
					else {
						// Is it SUPPLY or OUTDOOR
						if (c.DuctSystemType == DuctSystemType.SupplyAir) {
							// A supply-air connector blowing out goes to supply, and any other
							// direction goes to outdoor. Connectors of other duct types are
							// ignored.
							if (c.AssignedFlowDirection == FlowDirectionType.Out) {
								m_supplyConnectors.Add(c);
							}
							else {
								m_outdoorConnectors.Add(c);
							}
						}
						else if (c.DuctSystemType == DuctSystemType.ReturnAir) {
							m_extractConnectors.Add(c);
						}
						else if (c.DuctSystemType == DuctSystemType.ExhaustAir) {
							m_exhaustConnectors.Add(c);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the given list with the systems that can take the group systemType, without
		/// clearing it first, so calling readSystems twice duplicates entries.
		/// </summary>
		private void readSystemsByTypeId(int systemType, List<MechanicalSystem> systems) {
			//Prepare our filter Systems collector
			DuctSystemType dst = 0;
			// Supply and outdoor both query SupplyAir systems and are told apart later by the
			// device check. An unknown value leaves dst at 0.
			switch (systemType) {
				case  (int)CAhuFamilyCreator.EnSystemType.enSUPPLY:
					dst = DuctSystemType.SupplyAir;
					break;
				case  (int)CAhuFamilyCreator.EnSystemType.enEXTRACT:
					dst = DuctSystemType.ReturnAir;
					break;
				case  (int)CAhuFamilyCreator.EnSystemType.enOUTDOOR:
					dst = DuctSystemType.SupplyAir;
					break;
				case  (int)CAhuFamilyCreator.EnSystemType.enEXHAUST:
					dst = DuctSystemType.ExhaustAir;
					break;
			}
			List<MechanicalSystem> allSystems = CElementIter.mechanicalSystems(m_project, dst);
			foreach (MechanicalSystem sys in allSystems) {
				bool wrongType = false;
				bool hasDevice = false;
				// Only systems that have no base equipment yet are offered.
				if (sys.BaseEquipmentConnector == null) {
					foreach (Element elem in sys.Elements) {
						if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal || 
							elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment) {
							hasDevice = true;
							// Non-FamilyInstance elements are skipped by the empty catch, yet
							// hasDevice is already set for them.
							try {
								FamilyInstance instance = (FamilyInstance)elem;
								List<int> deviceSystemTypes = getDeviceSystemTypes(instance, sys);
								if (!deviceSystemTypes.Contains(systemType)) {
									wrongType = true;
								}
							}
							catch (InvalidCastException) {
							}
						}
					}
					// A system qualifies only if it holds at least one terminal or equipment
					// element and none of their connectors on this system rule out the wanted
					// group. A system with three terminals, one of them outdoor-only, is rejected
					// from supply.
					if (!wrongType && hasDevice) {
						systems.Add(sys);
					}
				}
			}
		}
		
		/// <summary>
		/// Lists the group of each connector of the instance that belongs to the given system, so
		/// the result can hold repeats or be empty.
		/// </summary>
		private List<int> getDeviceSystemTypes(FamilyInstance instance, MechanicalSystem system) {
			List<int> ret = new List<int>();
			int deviceType = 0;
			// The device kind is read from a type parameter and stays 0 if the read does not set
			// it.
			StaticUtils.getParameter(instance.Symbol, ref deviceType, "magiPartTypeId");
			foreach (Connector c in instance.MEPModel.ConnectorManager.Connectors) {
				if (c.MEPSystem == null) {
					continue;
				}
				// Connectors that belong to other systems are skipped, so only links into this
				// system count.
				if (c.MEPSystem.Id.IntegerValue != system.Id.IntegerValue) {
					continue;
				}
				// For terminals, a supply-air connector pointing out means supply and any other
				// direction means outdoor, the same rule findConnectors uses.
				if ((CAhuFamilyCreator.EnDeviveType)deviceType == CAhuFamilyCreator.EnDeviveType.enTERMINAL) {
					if (c.DuctSystemType == DuctSystemType.SupplyAir) {
						if (c.AssignedFlowDirection == FlowDirectionType.Out) {
							ret.Add((int)(CAhuFamilyCreator.EnSystemType.enSUPPLY));
						}
						else {
							ret.Add((int)(CAhuFamilyCreator.EnSystemType.enOUTDOOR));
						}
					}
					else if (c.DuctSystemType == DuctSystemType.ReturnAir) {
						ret.Add((int)(CAhuFamilyCreator.EnSystemType.enEXTRACT));
					}
					else if (c.DuctSystemType == DuctSystemType.ExhaustAir) {
						ret.Add((int)(CAhuFamilyCreator.EnSystemType.enEXHAUST));
					}
				}
				else {
					if (c.DuctSystemType == DuctSystemType.SupplyAir) {
						// For other devices, a grid always counts as supply, while other
						// supply-air devices map In to supply and Out to outdoor, the reverse of
						// the terminal rule.
						if ((CAhuFamilyCreator.EnDeviveType)deviceType == CAhuFamilyCreator.EnDeviveType.enGRID) {
							ret.Add((int)(CAhuFamilyCreator.EnSystemType.enSUPPLY));
						}
						else if (c.AssignedFlowDirection == FlowDirectionType.In) {
							ret.Add((int)(CAhuFamilyCreator.EnSystemType.enSUPPLY));
						}
						else {
							ret.Add((int)(CAhuFamilyCreator.EnSystemType.enOUTDOOR));
						}
					}
					else if (c.DuctSystemType == DuctSystemType.ReturnAir) {
						ret.Add((int)(CAhuFamilyCreator.EnSystemType.enEXTRACT));
					}
					else if (c.DuctSystemType == DuctSystemType.ExhaustAir) {
						ret.Add((int)(CAhuFamilyCreator.EnSystemType.enEXHAUST));
					}
				}
			}
			return ret;
		}
		
		//Generic system getter by name
		private MechanicalSystem getSystemByName(int systemType, String name) {
			//Search through the list of available types
			switch (systemType) {
				// Only the list for the group is searched, with an exact, case-sensitive name
				// match; the first match wins, and if there is none, or the lists were never read,
				// the result is null.
				case (int)CAhuFamilyCreator.EnSystemType.enSUPPLY:
					foreach (MechanicalSystem sys in m_supplySystems) {
						if (sys.Name.Equals(name)) {
							return sys;
						}
					}
					break;
				case (int)CAhuFamilyCreator.EnSystemType.enEXTRACT:
					foreach (MechanicalSystem sys in m_extractSystems) {
						if (sys.Name.Equals(name)) {
							return sys;
						}
					}
					break;
				case (int)CAhuFamilyCreator.EnSystemType.enOUTDOOR:
					foreach (MechanicalSystem sys in m_outdoorSystems) {
						if (sys.Name.Equals(name)) {
							return sys;
						}
					}
					break;
				case (int)CAhuFamilyCreator.EnSystemType.enEXHAUST:
					foreach (MechanicalSystem sys in m_exhaustSystems) {
						if (sys.Name.Equals(name)) {
							return sys;
						}
					}
					break;
			}
			//If we couldn't finish, it means that 
			//we couldn't find our desired system. Return null.
			return null;
		}
		
		/// <summary>
		/// Releases nothing; the fields hold only references to Revit objects.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// get rid of managed resources
			}
			// get rid of unmanaged resources
		}

		public void Dispose() {
			// Finalization is suppressed even though the class declares no finalizer.
			Dispose(true);
			// tell the GC that the Finalize process no longer needs
			// to be run for this object.
			GC.SuppressFinalize(this);
		}
	}
}
