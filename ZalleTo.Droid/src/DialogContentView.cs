namespace ZalleTo.Droid
{
    /// <summary>
    /// Heights a dialog screen passes to DrawerActivity.SetDialogSize. DEFAULT is 0, which
    /// LayoutHelper.SetDialogSize turns into its standard dialog height.
    /// </summary>
    public static class DialogContentView
    {
        public const int DEFAULT = 0;
    }
}
