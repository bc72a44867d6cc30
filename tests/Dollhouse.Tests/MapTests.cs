/*
 * Plays the GPSMap and CarMap scenes through the StandIn host. Each test boots a scene by its
 * index, sends taps and drags as text commands, and then checks the map file under
 * persistentDataPath, the hierarchy found by path, or the pathfinding grid that the car follows.
 * On GPSMap, a chosen destination gets a highlighted building and a chain of road pieces, and the
 * car drives along them and back. On CarMap, a tap becomes a grid path over road nodes, and the
 * generated lines must lie on those nodes and be joined where they meet.
 */
using System.IO;
using System.Linq;
using Dollhouse.Start;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dollhouse.Tests
{
    public class MapTests
    {
        /// <summary>
        /// The half-second wait comes after the boot and before any test reads the map file or the
        /// hierarchy the boot sets up.
        /// </summary>
        static void StartScene(string name)
        {
            TestGame.Setup();
            Host.Boot(Game.SceneIndex(name), typeof(Game).Assembly);
            Host.Wait(0.5f);
        }

        static string MapDataPath()
        {
            return Path.Combine(Application.persistentDataPath, "GPSJson", "mapData.json");
        }

        /// <summary>
        /// Uses the object's position directly as the tap's pixel coordinates, cut to whole numbers
        /// by the int casts.
        /// </summary>
        static string Tap(string path)
        {
            Vector3 screen = TestGame.Find(path).transform.position;
            return "tap " + (int)screen.x + " " + (int)screen.y;
        }

        [Fact]
        public void ATapOnADestinationDrawsTheShortestRoadAndTheFinishButtonDrivesTheCarAlongIt()
        {
            StartScene("GPSMap");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "GPSTextures", "shop.png")));
            GPSMapData data = JsonUtility.FromJson<GPSMapData>(File.ReadAllText(MapDataPath()));
            // As this test names them, waypoints 0, 2, 4 and 5 are the house, the shop, and the
            // south and north turns.
            Vector3 house = data.waypoints[0].position, south = data.waypoints[4].position, north = data.waypoints[5].position, shop = data.waypoints[2].position;

            TestGame.Run(Tap("GPSMap/Map/Content/Houses/shop_2"), "wait 5");
            Transform roads = TestGame.Find("GPSMap/Map/Content/Roads").transform;
            // The road pieces, in child order, start at the house and pass south and then north,
            // which is the shortest route to the shop.
            Assert.Equal(new[] { house, south, north }, roads.Cast<Transform>().Select(r => r.localPosition));
            Assert.True(TestGame.Find("GPSMap/Map/Content/Houses/shop_2/Highlight").activeSelf);
            Button finish = TestGame.Find("GPSMap/FinishButton").GetComponent<Button>();
            Assert.True(finish.interactable);

            TestGame.Run(Tap("GPSMap/FinishButton"));
            Transform car = TestGame.Find("GPSMap/Map/Content/Houses/Car(Clone)").transform;
            ParticleSystem exhaust = car.GetComponentInChildren<ParticleSystem>();
            // Each slot keeps the closest the car came to south, north and shop; starting at
            // MaxValue means the first frame always lowers it.
            float[] nearest = { float.MaxValue, float.MaxValue, float.MaxValue };
            float facing = 1f;
            // Runs for at most 300 frames and stops earlier once the exhaust stops, which the test
            // takes as the end of the drive.
            for (int frame = 0; frame < 300 && exhaust.isPlaying; frame++)
            {
                Host.RunFrames(1);
                // Keeps the lowest x scale seen; any value below 1 would mean the car was flipped
                // on some frame.
                facing = Mathf.Min(facing, car.localScale.x);
                nearest[0] = Mathf.Min(nearest[0], Vector3.Distance(car.localPosition, south));
                nearest[1] = Mathf.Min(nearest[1], Vector3.Distance(car.localPosition, north));
                nearest[2] = Mathf.Min(nearest[2], Vector3.Distance(car.localPosition, shop));
            }
            // Coming within 10 units of a waypoint counts as passing it; after the drive the car
            // must be back at the house and the button usable again.
            Assert.All(nearest, d => Assert.InRange(d, 0f, 10f));
            Assert.Equal(1f, facing); // the whole road runs east
            Assert.False(exhaust.isPlaying);
            Assert.Equal(house, car.localPosition);
            Assert.True(finish.interactable);
        }

        [Fact]
        public void EachDestinationButtonOfTheMenuChoosesItsBuilding()
        {
            StartScene("GPSMap");
            TestGame.Run("tap 640 30", "wait 1");
            foreach (string building in new[] { "school_1", "shop_2", "farm_3" })
            {
                TestGame.Run(Tap("GPSMap/Menu/Buttons/" + building), "wait 5");
                Assert.True(TestGame.Find("GPSMap/Map/Content/Houses/" + building + "/Highlight").activeSelf);
            }
        }

        [Fact]
        public void AnOlderMapOnDiskIsReplacedAndANewerOneIsKeptAndShown()
        {
            TestGame.Setup();
            Directory.CreateDirectory(Path.GetDirectoryName(MapDataPath()));
            // A version 0 file is on disk before the boot; reading version 1 afterwards shows that
            // the scene replaced it.
            File.WriteAllText(MapDataPath(), "{\"version\":0}");
            Host.Boot(Game.SceneIndex("GPSMap"), typeof(Game).Assembly);
            Host.Wait(0.5f);
            Assert.Equal(1, JsonUtility.FromJson<GPSMapData>(File.ReadAllText(MapDataPath())).version);

            GPSMapData newer = JsonUtility.FromJson<GPSMapData>(File.ReadAllText(MapDataPath()));
            newer.version = 2;
            // Keeping only two buildings lets the button count below show that this file, and not
            // a fresh one, was loaded.
            newer.buildings = newer.buildings.Take(2).ToArray();
            File.WriteAllText(MapDataPath(), JsonUtility.ToJson(newer));
            // Setting up again with TestGame.Data means the second boot finds the file just
            // written.
            TestGame.Setup(TestGame.Data);
            Host.Boot(Game.SceneIndex("GPSMap"), typeof(Game).Assembly);
            Host.Wait(0.5f);
            Assert.Equal(2, JsonUtility.FromJson<GPSMapData>(File.ReadAllText(MapDataPath())).version);
            // Only children that carry a Button count as buildings.
            Assert.Equal(2, TestGame.Find("GPSMap/Map/Content/Houses").transform.Cast<Transform>().Count(b => b.GetComponent<Button>() != null));
        }

        [Fact]
        public void ADragPansTheCameraAndATapOnARoadSendsTheCarThereAlongTheRoads()
        {
            StartScene("CarMap");
            Transform camera = Camera.main.transform;
            MapCar car = Object.FindObjectOfType<MapCar>();
            vMapGrid grid = car.map.pathfinding.grid;
            Assert.Equal(new Vector3(-4f, 0.2f, 3.5f), car.transform.position);

            // A drag of 500 pixels leftwards, with a duration of 1, must leave the camera between
            // x = 4 and 12.
            TestGame.Run("drag 900 360 400 360 1", "wait 1");
            Assert.InRange(camera.position.x, 4f, 12f);

            Vector3 target = new Vector3(3f, 0f, -3.5f);
            TestGame.Run("tap " + TestGame.At(target), "wait 0.1");
            // The path must end at the node under the tapped point, and every node on it must have
            // penalty 0, which the test reads as road.
            Assert.Equal(grid.NodeFromWorldPoint(target), grid.path.Last());
            Assert.All(grid.path, node => Assert.Equal(0, node.penalty));
            TestGame.Run("wait 2");
            Assert.False(car.followPath);
            // The car rides at height 0.2, so the target is raised to that height before the
            // distance is checked.
            Assert.InRange(Vector3.Distance(new Vector3(3f, 0.2f, -3.5f), car.transform.position), 0f, 0.3f);

            // A drag begun beyond the ground's far edge pans from where it reaches the ground, at
            // least as far as its part on the ground alone, with no jump back to the world origin.
            StartScene("CarMap");
            TestGame.Run("drag 640 500 640 300 1", "wait 1");
            // groundOnly is the z reached by a drag that lies wholly on the ground; the second
            // drag is measured against it.
            float groundOnly = Camera.main.transform.position.z;
            StartScene("CarMap");
            TestGame.Run("drag 640 700 640 300 1", "wait 1");
            Assert.True(Camera.main.transform.position.z >= groundOnly, "camera at " + Camera.main.transform.position);
        }

        [Fact]
        public void TheCarTakesTheShortestRoad()
        {
            StartScene("CarMap");
            vMapGrid grid = Object.FindObjectOfType<MapCar>().map.pathfinding.grid;

            TestGame.Run("tap " + TestGame.At(new Vector3(3f, 0f, -8.5f)), "wait 0.1");
            Assert.All(grid.path, node => Assert.InRange(node.worldPosition.z, -9f, 4f)); // not down by z = -10.5
            TestGame.Run("wait 2");
            // The car is first sent to (6, 0, 10.5), so the path to the building starts from
            // there.
            TestGame.Run("tap " + TestGame.At(new Vector3(6f, 0f, 10.5f)), "wait 3");
            TestGame.Run("tap " + TestGame.At(TestGame.Find("Map/Building").transform.position), "wait 0.1");
            Assert.All(grid.path, node => Assert.InRange(node.worldPosition.x, 0f, 7f)); // by x = 3, not round by x = -4
        }

        [Fact]
        public void GenerateMapLaysItsLinesOnTheGridsLanesAndJoinsThemAtTheCrossings()
        {
            StartScene("CarMap");
            GenerateMap map = Object.FindObjectOfType<GenerateMap>();
            vMapGrid grid = map.pathfinding.grid;

            Assert.Equal(16, map.intersectionPoints.Count);
            Assert.Equal(24, map.processedLines.Count);
            foreach (GenerateMap.PathLine line in map.processedLines)
            {
                // Takes nine samples per line, at t = 0, 0.125 and so on up to 1; 0.125 is exact
                // in binary, so t reaches exactly 1 and the end point is sampled too.
                for (float t = 0f; t <= 1f; t += 0.125f)
                {
                    Vector3 point = Vector3.Lerp(line.start.pos, line.end.pos, t);
                    vMapNode node = grid.NodeFromWorldPoint(point);
                    Assert.True(node.walkable && node.penalty == 0, "off the lane at " + point);
                    // Requiring the node's centre within 0.5 of the sample ties the line to the
                    // lane's nodes, not merely to some walkable cell.
                    Assert.InRange(Vector3.Distance(node.worldPosition, point), 0f, 0.5f);
                }
                foreach (GenerateMap.PathPoint end in new[] { line.start, line.end })
                {
                    var connections = end == line.start ? line.startConnections : line.endConnections;
                    // Counts every line with an end at this point, this line included, hence
                    // meeting - 1: where four lines meet, each end has three connections. Unity's
                    // Vector3 == compares within a small tolerance.
                    int meeting = map.processedLines.Count(l => l.start.pos == end.pos || l.end.pos == end.pos);
                    Assert.Equal(meeting - 1, connections.Count);
                    Assert.All(connections, c => Assert.True(c.pos == end.pos && c.parentLine != line));
                }
            }
        }
    }
}
