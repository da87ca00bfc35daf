/// <summary>
/// One checkpoint slot: the player's health, the body's position, the view and the scene's name.
/// </summary>
public class SaveState {
  public int health;
  public float x, y, z, yaw, pitch;
  public string scene;
}
