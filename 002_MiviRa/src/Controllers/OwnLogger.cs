public sealed class PlaceholderMarker {
}
