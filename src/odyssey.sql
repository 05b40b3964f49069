-- The game's database: schema and rows, loaded into a new database at start.
CREATE TABLE users (user_id TEXT PRIMARY KEY, user_name TEXT NOT NULL, title TEXT);
CREATE TABLE items (item_id TEXT PRIMARY KEY, item_name TEXT UNIQUE NOT NULL, item_weight REAL, item_value INTEGER,
    item_type INTEGER, item_material INTEGER, item_prefab TEXT);
CREATE TABLE ores (item_id TEXT PRIMARY KEY REFERENCES items, ore_type INTEGER);
CREATE TABLE ingots (item_id TEXT PRIMARY KEY REFERENCES items, ingot_type INTEGER);
CREATE TABLE woodlogs (item_id TEXT PRIMARY KEY REFERENCES items, woodlog_type INTEGER);
CREATE TABLE armor (item_id TEXT PRIMARY KEY REFERENCES items, armor_type INTEGER, armor_rating INTEGER);
-- One row for each unit of an ingredient.
CREATE TABLE recipes (item_id TEXT REFERENCES items, ingredient_id TEXT REFERENCES items);
CREATE TABLE player_inventory (user_id TEXT REFERENCES users, inv_row INTEGER, inv_col INTEGER, item_id TEXT REFERENCES items,
    PRIMARY KEY (user_id, inv_row, inv_col));
CREATE TABLE player_armor (user_id TEXT REFERENCES users, item_id TEXT REFERENCES items);
CREATE TABLE player_holding (user_id TEXT PRIMARY KEY REFERENCES users, right_item TEXT REFERENCES items, left_item TEXT REFERENCES items);

INSERT INTO users VALUES ('1', 'Alice', 'Miner of the Hills'), ('2', 'Bob', 'Woodsman');

-- item_type: 2 weapon, 3 armor, 4 pickaxe, 5 wood axe, 6 hoe, 7 ore, 8 ingot, 9 wood log, 1 other.
-- item_material: 1 wood, 2 stone, 3 bronze, 4 iron, 5 steel.
INSERT INTO items VALUES
    ('1', 'PickaxeWood', 2.0, 5, 4, 1, 'PickaxeWood'),
    ('2', 'PickaxeStone', 3.0, 10, 4, 2, 'PickaxeStone'),
    ('4', 'AxeWood', 2.0, 5, 5, 1, 'AxeWood'),
    ('5', 'AxeIron', 3.5, 40, 5, 4, 'AxeIron'),
    ('6', 'Hoe', 1.5, 5, 6, 1, 'Hoe'),
    ('7', 'OreTin', 1.0, 2, 7, 0, 'OreTin'),
    ('8', 'OreCopper', 1.0, 3, 7, 0, 'OreCopper'),
    ('9', 'Stone', 1.0, 1, 7, 0, 'Stone'),
    ('10', 'OreIron', 1.0, 6, 7, 0, 'OreIron'),
    ('11', 'Coal', 1.0, 4, 7, 0, 'Coal'),
    ('12', 'IngotTin', 0.5, 5, 8, 0, 'IngotTin'),
    ('13', 'IngotCopper', 0.5, 7, 8, 0, 'IngotCopper'),
    ('14', 'IngotBronze', 0.5, 12, 8, 3, 'IngotBronze'),
    ('15', 'IngotIron', 0.5, 15, 8, 4, 'IngotIron'),
    ('16', 'IngotSteel', 0.5, 25, 8, 5, 'IngotSteel'),
    ('17', 'WoodLog', 2.0, 2, 9, 1, 'WoodLog'),
    ('18', 'Herb', 0.1, 3, 1, 0, 'Herb'),
    ('19', 'HelmetBronze', 2.5, 30, 3, 3, 'HelmetBronze'),
    ('20', 'SwordIron', 3.0, 50, 2, 4, 'SwordIron');

INSERT INTO ores VALUES ('7', 1), ('8', 2), ('9', 3), ('10', 4), ('11', 5);
INSERT INTO ingots VALUES ('12', 1), ('13', 2), ('14', 3), ('15', 4), ('16', 5);
INSERT INTO woodlogs VALUES ('17', 1);
INSERT INTO armor VALUES ('19', 1, 5);

INSERT INTO recipes VALUES ('12', '7'), ('13', '8'), ('14', '7'), ('14', '8'), ('15', '10'), ('16', '10'), ('16', '11');

INSERT INTO player_inventory VALUES
    ('1', 0, 0, '1'), ('1', 0, 1, '2'), ('1', 0, 2, '4'),
    ('1', 1, 0, '6'), ('1', 1, 1, '7'), ('1', 1, 2, '7'),
    ('1', 2, 0, '8'), ('1', 2, 1, '10'), ('1', 2, 2, '11'),
    ('2', 0, 0, '5'), ('2', 0, 1, '20');
INSERT INTO player_armor VALUES ('1', '19');
INSERT INTO player_holding VALUES ('1', NULL, NULL), ('2', NULL, NULL);
