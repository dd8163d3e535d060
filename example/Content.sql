-- The sample catalog's source: sqlite3 CLIPART/Extras/Content/Content.DB3 < Content.sql
CREATE TABLE Folders(id INTEGER, name TEXT, parentID INTEGER);
CREATE TABLE Files(id INTEGER, name TEXT, parentID INTEGER);
CREATE TABLE Keywords(id INTEGER, keyword TEXT);
CREATE TABLE KeywordsToFiles(keywordID INTEGER, fileID INTEGER);

-- Row 1 is the catalog root; its parentID 0 ends the path lookups. People is not on disk.
INSERT INTO Folders VALUES (1, 'Content', 0), (2, 'Animals', 1), (3, 'Wild', 2), (4, 'Food', 1), (5, 'People', 1);

INSERT INTO Files VALUES
  (1, 'cat.png', 2), (2, 'kitten.png', 2), (3, 'cat.txt', 2), (4, 'dog.jpg', 2),
  (5, 'lion.wmf', 3), (6, 'tiger.png', 3),
  (7, 'catfood.wmf', 4), (8, 'catfish.jpg', 4), (9, 'apple.png', 4),
  (10, 'catwoman.png', 5);

INSERT INTO Keywords VALUES
  (1, 'cat'), (2, 'kitten'), (3, 'wild cat'), (4, 'big cat'), (5, 'catfish'),
  (6, 'fish'), (7, 'apple'), (8, 'dog'), (9, 'food');

INSERT INTO KeywordsToFiles VALUES
  (1, 1), (2, 1), (1, 2), (2, 2), (1, 3), (8, 4), (1, 7), (9, 7), (1, 10),
  (3, 5), (4, 5), (3, 6), (4, 6),
  (5, 8), (6, 8), (7, 9), (9, 9);
