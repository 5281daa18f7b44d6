// Stand-in for the UniAndroidPermission plug-in: a desktop asks no storage permission, so every permission is granted.
public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission) { return true; }
}
