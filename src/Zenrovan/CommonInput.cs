/*
 * Names three fire buttons; the KEYS enum follows fireKeys' order, so (int)KEYS.FIRE_2 indexes
 * "Fire2".
 */
namespace Zenrovan {
  public static class CommonInput {
    public const string FIRE_1 = "Fire1";
    public const string FIRE_2 = "Fire2";
    public const string FIRE_3 = "Fire3";

    public static readonly string[] fireKeys = new string[] {
      FIRE_1,
      FIRE_2,
      FIRE_3
    };

    public enum KEYS {
      FIRE_1,
      FIRE_2,
      FIRE_3
    }
  }
}
