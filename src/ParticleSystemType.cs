/// <summary>
/// The particle effects that ParticleSystemCreator can make.
/// </summary>
public enum ParticleSystemType
{
	ShipBackBooster,
	ShipFrontBooster,
	ShipSideBoosterLeft,
	ShipSideBoosterRight,
	HabitablePlanet,
	Sun
}
