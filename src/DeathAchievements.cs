/// <summary>
/// Numbers ten causes of death, 0 through 9, in declaration order.
/// </summary>
public enum DeathAchievements {
	LaserEnemy = 0,
	SideRay = 1,
	Pool = 2,
	Electricity = 3,
	RandomLaser = 4,
	DeathArea = 5,
	Boulder = 6,
	NodeRing = 7,
	TouchedGround = 8,
	Explosion = 9,
}
