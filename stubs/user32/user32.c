/* Windows user32 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。
   Mono 找 user32.dll 时加载本库（libuser32.so）。只有代码调用的函数。 */
static void *active;

/* 记下给定的窗口句柄，返回之前的句柄 */
void *SetActiveWindow(void *hwnd)
{
    void *previous = active;
    active = hwnd;
    return previous;
}
