/// <summary>
/// The kind of ground a terrain piece is; TerrainPiece.materials is indexed by it.
/// </summary>
public enum TerrainType {
	Normal,
	Stone,
	Ice,
	Snow,
	Danger,
	Spikes,
	Volcano,
	Avalanche
}
