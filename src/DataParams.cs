namespace telnotia
{
    // Values handed from one scene to the next.
    public static class DataParams
    {
        // The chosen product's bundle folder (its name in the offline mode), read by the download scene.
        public static string bundlesUrl;
    }
}
