/*
 * Player seats. One to Three are the cabinet's players and are used as indexes ((int)ID), Four is
 * the fourth coin door and sound corner, and Enemy stands for points that belong to no player.
 */
public enum ID
{
	One = 0,
	Two = 1,
	Three = 2,
	Four = 3,
	Enemy = 4
}
