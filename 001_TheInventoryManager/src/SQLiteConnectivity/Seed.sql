INSERT INTO rooms (RoomName) VALUES ('Entrance Hall'),('Lounge'),('Kitchen'),('Dining Room'),('Bedroom'),('Bathroom'),('WC'),('Landing'),('Garden'),('Garage');
INSERT INTO colour (Colour) VALUES ('White'),('Cream'),('Magnolia'),('Grey'),('Black'),('Brown'),('Blue'),('Green');
INSERT INTO conditions (Condition) VALUES ('New'),('Good'),('Fair'),('Poor'),('Damaged');
INSERT INTO extent (Extent) VALUES ('Light'),('Moderate'),('Heavy');
INSERT INTO notes (NoteText) VALUES ('Marks noted'),('Scuffs noted'),('Clean and tidy');
INSERT INTO socitems (SOCitem, SOCtype) VALUES ('Walls','Decor'),('Ceiling','Decor'),('Floor','Flooring');
INSERT INTO sectionitems (ItemName, SectionName, RoomName, TypeName) VALUES ('Door','Fixtures','Lounge','room'),('Window','Fixtures','Lounge','room'),('Carpet','Flooring','Bedroom','room');
INSERT INTO BasicDictionary (DictionaryType, DictionaryText) VALUES (0,'Clean throughout'),(1,'Repair required');
