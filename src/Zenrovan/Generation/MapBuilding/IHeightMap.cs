namespace Zenrovan.Generation.MapBuilding
{
    /// <summary>
    /// Gives the height of a map at a cell
    /// </summary>
    public interface IHeightMap
    {
        float GetHeightAtCoordinates(int x, int y, float width, float height);
    }
}
