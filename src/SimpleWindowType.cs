/*
 * Purpose of a simple window, from Default through help, error and reload notices.
 */
using UnityEngine;

public enum SimpleWindowType
{
  Default,
  BirdsHelp,
  Territory,
  LevelCraft,
  LevelPlant,
  LevelLow,
  Gift,
  Stock,
  Shop,
  Update,
  ClearCache,
  Reload,
  WindowError,
  MessageCallback,
  MessageDelay,
  WrongMail,
  InventoryIsFull,
  Error,
  TradingPortHelp
}
