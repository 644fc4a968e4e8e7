/*
 * Delegate signatures used across the program for popup clicks, confirm and close callbacks,
 * friend adds, panel closes, JSON export and event handling.
 */
using LitJson;
using UnityEngine;

public delegate void ClickDelegate(UIPopupState state);

public delegate void ConfirmDelegate();
public delegate void CloseDelegate();

public delegate void AddFriendDelegate(UIPopupState state, string friendName);

public delegate void CloseGuildDungeonArrangeUnitPanelDelegate(UIPopupState state);
public delegate void CloseWeaponUpgradePanelDelegate();
public delegate void CloseEventDelegate();
public delegate void CloseGuildArrangeMercenaryPanelDelegate(long srl);

/// <summary>
/// The generic form takes a typed object, while the internal one below takes object and so fits an
/// exporter of any type.
/// </summary>
public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
internal delegate void ExporterFunc(object obj, JsonWriter writer);
public delegate void FFEventHandlerFunc();
public delegate void FFDataEventHandlerFunc(FFEvent e);
