namespace Welvidor.RevitCommonUtils
{

	#region List of connector types

	public enum connectionPointType
	{
		unknown = 0,
		ductUndefined = 1,
		ductSupply = 2,
		ductOutdoor = 3,
		ductExtract = 4,
		ductExhaust = 5,
		pipeUndefined = 6,
		pipeSupply = 7,
		pipeSupplyHeating = 8,
		pipeSupplyCooling = 9,
		pipeReturn = 10,
		pipeReturnHeating = 11,
		pipeReturnCooling = 12,
		pipeHeating = 13,
		pipeCooling = 14,
		waterCold = 15,
		waterHot = 16,
		waterCirculation = 17,
		sprinkler = 18,
		sewer = 19,
		cable = 20,
		gas=21
	};
	#endregion

	#region Enums
	public enum VisibilityDetailLevel
	{
		/// <summary>
		/// Values are bit masks; each wider level adds a bit, e.g. 0x803E | 0x4000 = 0xC03E, then |
		/// 0x2000 = 0xE03E.
		/// </summary>
		Fine = 0x803E,
		FineMedium = 0xC03E,
		FineMediumCoarse = 0xE03E
	};
		public enum CFamilyGeometryType
		{
			Static = 1,
			Parametric
		}

		public enum CConnectorCreationMethod
		{
			PositionDirectionFixed = 1,
			PositionDirectionParameterized
		}

		 public enum CMepDiscipline
		{
			Duct = 1,
			Pipe=2,
			Electrical=3,
		}

		
		/// <summary>
		/// Values are powers of two so several flags can be combined in one integer.
		/// </summary>
		public enum CMagiFlags
		{
			ahuComponent=1,
			ductFan=2,
			roofFan=4,
			ahu_any_2=8,
			ahu_sup=0x10,
			ahu_exh=0x20,
			ahu_sup_exh=0x40,
			rfa_contains_all_types=0x80
		}

		enum FlowDirection
		{
			BiDirectional,
			In,
			Out
		}
		enum HostType
		{
			LevelBased=100,
			FaceBased=200
		}

	/// <summary>
	/// Numbering is not in declaration order: path is 2 and the blend profiles are 3 and 4.
	/// </summary>
	enum CurveLoopType
	{
		profile = 1,
		blendBottomProfile = 3,
		blendTopProfile = 4,
		path = 2
	}

	/// <summary>
	/// The profile of a connector, as its CONNECTOR_PROFILE_TYPE takes it.
	/// </summary>
	public enum CConnectorDimension
	{
		Round = 0,
		Rectangular = 1
	}

	/// <summary>
	/// Visibility of a product's 3D geometry: in every detail level when the product has no 2D
	/// representation, else only in fine, where the plan shows its 2D symbol.
	/// </summary>
	public enum CProductFamilyGeometryVisibility
	{
		Symbolic = 0xE03E,
		Plan = 0x803E
	}
}
	#endregion
