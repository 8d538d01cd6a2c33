using System.Collections.Generic;

// A save participant: SaveLoadManager finds every one in the scene and keeps its queue under HandlerID().
public interface SaveLoadHandler
{
    void OnSave(Queue<object> data);
    void OnLoad(Queue<object> data);
    string HandlerID();
}
