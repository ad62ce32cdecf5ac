/*
 * Declares shared value sets with no behaviour of their own. Walker holds a pedestrian at a
 * walkway while its TrafficLight is Red, and checks GameType for VR to decide whether nearby hands
 * can scare it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walker treats Red as the only value that stops pedestrians, so any other member lets them cross.
/// </summary>
public enum TrafficLight
{
    Green,
    Red,
}

public enum ScoreIncreaseType
{
    Walker,
}

public enum PhysicsType { Steel, Glass, Concrete, Wood };
public enum BlockSize { twosmall, normal, longhoz, longvert, large };
public enum BlockSizeType { Normal, Large, Park, LongBlock, SmallLong };
public enum GYO_SettingTypes { CityType, Size}

public enum GameType
{
    RTS, FPS, VR, 

}

public enum LimitedBlockType
{
    None, RocketCar, Miltary, MonsterTruck, Mech, GasStation, ParkingLot, SmallParkingLot, Park, TowerCrane, GlobeStatue, Church, TornadoGenerator, RobosaurCage, RobosaurGate
}

public enum LimitedSpawnType
{
    None, Car, VendingMachine, Hydrant, RoadJump, PopupBollards, Motorcycle
}

public enum SelectedMode { GmanElimination, Classic, Zen, none}
/// <summary>
/// Values start at 1, so a default NotifierType of 0 matches no named member.
/// </summary>
public enum NotifierType { Drawer = 1, Bar = 2 ,Queue = 3 }

public enum LevelSelectScreen
{
    None, LevelSelect, GameModeSelect, CustomCitySettings
}
