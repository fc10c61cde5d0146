/*
 * The two click modes for minesweeper input: left and right.
 */
namespace ObviNo.Minesweeper {
    public enum ClickMode {
        left, right
    }
}
