// The store a build is made for; Website (the default) is the game's own website build.
public enum AppStore { Website, Steam, MacAppStore, iOSAppStore, Google, Amazon, WindowsStore, Oculus, Unlocked }
