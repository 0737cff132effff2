-- The example's tables: a self-referencing category table (the root's ParentID is -1) and its products.
DROP TABLE IF EXISTS Product;
DROP TABLE IF EXISTS Category;
CREATE TABLE Category (ID INT AUTO_INCREMENT PRIMARY KEY, ParentID INT NOT NULL, Name VARCHAR(50) NOT NULL);
CREATE TABLE Product (ID INT AUTO_INCREMENT PRIMARY KEY, CategoryID INT NOT NULL, Name VARCHAR(50) NOT NULL);
INSERT INTO Category (ID, ParentID, Name) VALUES (1, -1, 'Food'), (2, 1, 'Fruit'), (3, 1, 'Vegetables'), (4, 2, 'Citrus');
INSERT INTO Product (CategoryID, Name) VALUES (1, 'Bread'), (2, 'Apple'), (2, 'Banana'), (3, 'Carrot'), (3, 'Leek'), (4, 'Lemon'), (4, 'Orange');
