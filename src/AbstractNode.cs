/// <summary>
/// A node place decided by Grid.Fill: centre, radius (0 = empty place) and the seed its spawn uses.
/// </summary>
public class AbstractNode {
    public float x;
    public float y;
    public int size;
    public int Seed;

    public AbstractNode(float x, float y, int size, int seed) {
        this.x = x;
        this.y = y;
        this.size = size;
        Seed = seed;
    }
}
