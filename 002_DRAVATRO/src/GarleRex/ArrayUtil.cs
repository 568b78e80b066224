/*
 * Defines immutable 2D and 3D integer grid indices, each with an INVALID value of all -1 to mark a
 * missing cell.
 */
namespace GarleRex {

public static class ArrayUtil {

  /// <summary>
  /// The default constructor gives (0, 0), which is a valid cell, so only INVALID means "no index".
  /// </summary>
  public struct Index2 {

    private readonly int m_X;
    private readonly int m_Y;

    public Index2 ( int i_X, int i_Y ) {
      m_X = i_X;
      m_Y = i_Y;
    }

    public int X => m_X;

    public int Y => m_Y;

    public static readonly Index2 INVALID = new ( -1, -1 );
  }

  public struct Index3 {

    private readonly int m_X;
    private readonly int m_Y;
    private readonly int m_Z;

    public Index3 ( int i_X, int i_Y, int i_Z ) {
      m_X = i_X;
      m_Y = i_Y;
      m_Z = i_Z;
    }

    public int X => m_X;

    public int Y => m_Y;

    public int Z => m_Z;

    public static readonly Index3 INVALID = new ( -1, -1, -1 );
  }
}
}
